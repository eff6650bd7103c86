namespace LANBERO.Shared.DTOs;

/// <summary>
/// A plan feature as shown on a pricing page: its settings joined as "Key: Value" pairs.
/// </summary>
public class PricingFeatureResponse
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string Description { get; set; } = string.Empty;
}
