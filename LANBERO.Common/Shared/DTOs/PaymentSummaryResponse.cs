using LANBERO.Shared.Enums;

namespace LANBERO.Shared.DTOs;

/// <summary>
/// Organisation and Title are nullable; Price is read with Currency and BillingCycle.
/// </summary>
public class PaymentSummaryResponse
{
    public string Currency { get; set; } = string.Empty;
    public BillingCycle BillingCycle { get; set; }
    public string Description { get; set; } = string.Empty;
    public string? Organisation { get; set; }
    public string? Title { get; set; }
    public Guid PlanId { get; set; }
    public decimal Price { get; set; }
    public Guid Sessionid { get; set; }
}
