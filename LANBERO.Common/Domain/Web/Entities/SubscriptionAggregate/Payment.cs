/*
 * Records a payment of a charge for a plan on a subscription, dated at the current UTC time. Only
 * a payment created as not pending queues a PaymentCompletedEvent. The gateway config used can be
 * attached afterwards.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Web.Events;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.SubscriptionAggregate;

/// <summary>
/// A payment for a plan on a subscription; a completed payment raises PaymentCompletedEvent.
/// </summary>
public class Payment : DomainEntity
{
    private Payment()
    {
    }

    public Subscription Subscription { get; private set; }

    public Plan Plan { get; private set; }

    public Money Charge { get; private set; }

    public string PaymentRef { get; private set; } = string.Empty;

    public DateTimeOffset PaymentDate { get; private set; }

    public bool IsPending { get; private set; }

    public BillingCycle BillingCycle { get; private set; }

    public PaymentConfig? PaymentConfig { get; private set; }

    public static Payment CreatePayment(Subscription subscription, Plan plan, Money charge, string paymentRef, bool isPending, BillingCycle billingCycle)
    {
        // The charge is copied, so this payment owns a separate Money instance from the caller's.
        var payment = new Payment
        {
            Subscription = subscription,
            Plan = plan,
            Charge = charge.Copy(),
            PaymentRef = paymentRef,
            PaymentDate = DateTimeOffset.UtcNow,
            IsPending = isPending,
            BillingCycle = billingCycle
        };

        // A pending payment raises no event; IsPending has no public setter, so the event depends
        // only on the value given at creation.
        if (!isPending)
        {
            payment.AddDomainEvent(new PaymentCompletedEvent(payment));
        }

        return payment;
    }

    /// <summary>
    /// Passing null detaches any config.
    /// </summary>
    public void SetPaymentConfig(PaymentConfig? paymentConfig) => PaymentConfig = paymentConfig;
}
