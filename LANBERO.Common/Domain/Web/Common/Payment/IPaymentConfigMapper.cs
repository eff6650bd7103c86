using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Shared.Payment.Models;

namespace LANBERO.Domain.Web.Common.Payment;

/// <summary>
/// Turns a payment item's settings into its key/value rows.
/// </summary>
public interface IPaymentConfigMapper
{
    List<PaymentItemConfig> Map(BasePayment payment);
}
