namespace LANBERO.Domain.Web.Entities.PlanAggregate;

/// <summary>
/// The stored row of a FeatureType value; FeatureTypeName is the assembly-qualified name of its type.
/// </summary>
public class FeatureTypeItem
{
    private FeatureTypeItem()
    {
    }

    public FeatureTypeItem(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public int Id { get; private set; }

    public string Name { get; private set; } = string.Empty;

    public string FeatureTypeName { get; set; } = string.Empty;

    public string? FeatureStringFormat { get; private set; }

    public List<PlanFeature> PlanFeatures { get; private set; } = new();
}
