using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities.PaymentAggregate;

/// <summary>
/// A stored payment gateway: its type in PaymentGateWayName and its settings as JSON in Data.
/// </summary>
public class PaymentConfig : IntegrationEntity
{
    private PaymentConfig()
    {
    }

    public string Name { get; private set; } = string.Empty;

    public string? Description { get; private set; }

    public string PaymentGateWayName { get; private set; } = string.Empty;

    public string Data { get; private set; } = string.Empty;

    public List<PaymentItem> PaymentOptions { get; private set; } = new();

    public static PaymentConfig Create(string name, string? description, string paymentGateWayName, string data) =>
        new()
        {
            Name = name,
            Description = description,
            PaymentGateWayName = paymentGateWayName,
            Data = data
        };
}
