/*
 * Builds and edits a subscription plan. Prices are copied on every assignment, and MakePublic and
 * MakePrivate switch the plan's visibility. Feature instances for display are collected in memory,
 * apart from the stored PlanFeature rows.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.PlanAggregate;

/// <summary>
/// A subscription plan with monthly and yearly prices and its stored feature values.
/// </summary>
public class Plan : IntegrationEntity
{
    // Feature instances loaded for display; not stored.
    private readonly List<FeatureType> features = new();

    private Plan()
    {
    }

    public string? Name { get; private set; }

    public string Description { get; private set; } = string.Empty;

    public Money MonthlyPrice { get; private set; }

    public Money YearlyPrice { get; private set; }

    public bool IsPublic { get; private set; }

    public List<PlanFeature> PlanFeatures { get; private set; } = new();

    /// <summary>
    /// Both prices are copied, so the plan owns its own Money instances; passing the same Money for
    /// both still gives two separate objects.
    /// </summary>
    public static Plan CreatePlan(string name, string description, Money monthlyPrice, Money yearlyPrice) =>
        new()
        {
            Name = name,
            Description = description,
            MonthlyPrice = monthlyPrice.Copy(),
            YearlyPrice = yearlyPrice.Copy()
        };

    public void MakePublic() => IsPublic = true;

    public void MakePrivate() => IsPublic = false;

    public void SetName(string name) => Name = name;

    public void SetDescription(string description) => Description = description;

    public void SetMonthlyPrice(Money monthlyPrice) => MonthlyPrice = monthlyPrice.Copy();

    public void SetYearlyPrice(Money yearlyPrice) => YearlyPrice = yearlyPrice.Copy();

    /// <summary>
    /// OfType drops null entries, so AddFeatureTypes(a, null, b) adds only a and b; repeated calls
    /// append, duplicates included.
    /// </summary>
    public void AddFeatureTypes(params FeatureType?[] featureTypes) =>
        features.AddRange(featureTypes.OfType<FeatureType>());

    public IReadOnlyList<FeatureType> GetFeatures() => features.AsReadOnly();
}
