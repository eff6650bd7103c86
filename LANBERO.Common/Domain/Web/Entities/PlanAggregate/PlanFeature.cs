using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities.PlanAggregate;

/// <summary>
/// One setting (key and value) of a feature type on a plan.
/// </summary>
public class PlanFeature : IntegrationEntity
{
    private PlanFeature()
    {
    }

    public Guid PlanId { get; private set; }

    public Plan Plan { get; private set; }

    public int FeatureTypeId { get; private set; }

    public FeatureTypeItem FeatureType { get; private set; }

    public string FeatureKey { get; private set; } = string.Empty;

    public string FeatureValue { get; set; } = string.Empty;

    /// <summary>
    /// Links to the seeded feature type row by FeatureTypeId; the FeatureType navigation stays unset
    /// so the row is not inserted again.
    /// </summary>
    public static PlanFeature CreateFeature(Plan plan, FeatureTypeItem featureType, string key, string value) =>
        new()
        {
            Plan = plan,
            PlanId = plan.Id,
            FeatureTypeId = featureType.Id,
            FeatureKey = key,
            FeatureValue = value
        };
}
