using LANBERO.Domain.Web.Entities.PlanAggregate;

namespace LANBERO.Shared.DTOs.Plans;

public class PlanFeatureDTO
{
    public FeatureDTO? Feature { get; set; }
}

public class FeatureDTO
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Lets AutoMapper map a FeatureTypeItem member to a FeatureDTO without a map of its own.
    /// </summary>
    public static implicit operator FeatureDTO?(FeatureTypeItem? item) =>
        item is null ? null : new FeatureDTO { Id = item.Id, Name = item.Name };
}
