namespace LANBERO.Shared.DTOs.Tenants;

/// <summary>
/// Plan fields are nullable, so a subscription can exist without plan text.
/// </summary>
public class SubscriptionDTO
{
    public Guid Id { get; set; }
    public decimal SubscriptionFees { get; set; }
    public string? PlanName { get; set; }
    public string? PlanDescription { get; set; }
}
