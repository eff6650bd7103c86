namespace LANBERO.Shared.DTOs.Stripe;

/// <summary>
/// Pairs the session Guid with a payment intent id, empty unless set.
/// </summary>
public class PaymentSessionStatusRequest
{
    public Guid SessionId { get; set; }
    public string PaymentIntentId { get; set; } = string.Empty;
}
