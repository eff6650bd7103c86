namespace LANBERO.Shared.Enums;

/// <summary>
/// Monthly is 0, so an unset field reads as Monthly.
/// </summary>
public enum BillingCycle
{
    Monthly,
    Yearly
}
