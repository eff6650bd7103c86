namespace LANBERO.Shared.DTOs;

/// <summary>
/// Amount is read together with Currency, e.g. 10.00 with "EUR".
/// </summary>
public class InvoiceResponse
{
    public decimal Amount { get; set; }
    public string Currency { get; set; } = string.Empty;
}
