using LANBERO.Shared.DTOs.Users;
using LANBERO.Shared.Enums;

namespace LANBERO.Shared.DTOs.Tenants;

/// <summary>
/// UpdateTenantCommand validates Admin's fields, and a blank Name becomes the admin's organisation
/// name, e.g. "Ann Lee's Organisation".
/// </summary>
public class TenantDTO
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? ExternalId { get; set; }
    public string Currency { get; set; } = string.Empty;
    public string? PlanName { get; set; }
    public decimal SubscriptionFees { get; set; }
    public BillingCycle BillingCycle { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public UserDTO? Admin { get; set; }
}
