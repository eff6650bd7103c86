using System.Text.Json;
using LANBERO.Domain.Web.Common.Payment;
using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Shared.Payment.Models;

namespace LANBERO.Application.Web.Common.Services;

/// <summary>
/// Stores a gateway as a PaymentConfig row, its settings as JSON in Data, and reads the row back.
/// </summary>
public class PaymentGatewayMapper : IPaymentGatewayMapper, IPaymentGatewayFactory
{
    public IPaymentGatewayFactory Factory => this;

    public PaymentConfig Map(PaymentGateway paymentGateway) =>
        PaymentConfig.Create(paymentGateway.Name, paymentGateway.Description, paymentGateway.GatewayType,
            JsonSerializer.Serialize(paymentGateway.Settings));

    public PaymentGateway Create(PaymentConfig paymentConfig) => new()
    {
        Name = paymentConfig.Name,
        Description = paymentConfig.Description ?? string.Empty,
        GatewayType = paymentConfig.PaymentGateWayName,
        Settings = JsonSerializer.Deserialize<Dictionary<string, string>>(paymentConfig.Data) ?? new()
    };
}

/// <summary>
/// One key/value row a setting of the payment item.
/// </summary>
public class PaymentConfigMapper : IPaymentConfigMapper
{
    public List<PaymentItemConfig> Map(BasePayment payment) =>
        payment.Settings.Select(setting => new PaymentItemConfig(setting.Key, setting.Value)).ToList();
}
