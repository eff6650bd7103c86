namespace LANBERO.Shared.Payment.Models;

/// <summary>
/// The settings of a payment item as a caller sends them.
/// </summary>
public class BasePayment
{
    public Dictionary<string, string> Settings { get; set; } = new();
}
