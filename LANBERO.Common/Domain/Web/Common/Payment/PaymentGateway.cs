namespace LANBERO.Domain.Web.Common.Payment;

/// <summary>
/// A payment gateway's settings as callers send them.
/// </summary>
public class PaymentGateway
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string GatewayType { get; set; } = string.Empty;
    public Dictionary<string, string> Settings { get; set; } = new();
}
