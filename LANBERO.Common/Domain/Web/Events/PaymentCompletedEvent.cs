using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Raised by Payment.CreatePayment, and only for payments that are not pending.
/// </summary>
public class PaymentCompletedEvent : DomainEvent
{
    public PaymentCompletedEvent(Payment payment)
    {
        Payment = payment;
    }

    public Payment Payment { get; }
}
