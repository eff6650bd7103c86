namespace LANBERO.Shared.DTOs;

/// <summary>
/// Features starts as an empty list; one Currency covers both prices.
/// </summary>
public class PricingDTO
{
    public Guid Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Currency { get; set; } = string.Empty;
    public decimal MonthlyPrice { get; set; }
    public decimal YearlyPrice { get; set; }
    public IEnumerable<PricingFeatureResponse> Features { get; set; } = new List<PricingFeatureResponse>();
}
