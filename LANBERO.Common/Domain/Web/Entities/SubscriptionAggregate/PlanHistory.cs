/*
 * One period of a subscription on a plan: it opens with a start date, price and billing cycle, and
 * EndPlan closes it. Subscription.SetCurrentPlan creates these periods, and SetActivePlanHistory
 * records them.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.SubscriptionAggregate;

/// <summary>
/// A period of a subscription on one plan at one price and billing cycle.
/// </summary>
public class PlanHistory : IntegrationEntity
{
    private PlanHistory()
    {
    }

    public PlanHistory(DateTimeOffset startDate, Subscription subscription, Plan plan, Money money, BillingCycle billingCycle)
    {
        StartDate = startDate;
        Subscription = subscription;
        Plan = plan;
        // Copied, so the history holds its own Money instance instead of sharing the plan's.
        Money = money.Copy();
        BillingCycle = billingCycle;
    }

    public DateTimeOffset StartDate { get; private set; }

    public DateTimeOffset? EndDate { get; private set; }

    public Subscription Subscription { get; private set; }

    public Plan Plan { get; set; }

    public Money Money { get; private set; }

    public BillingCycle BillingCycle { get; private set; }

    /// <summary>
    /// Day of the month taken from the subscription's start date by Subscription.SetCurrentPlan; it
    /// stays 0 until set.
    /// </summary>
    public int RenewalDay { get; private set; }

    /// <summary>
    /// Stamps the end with the current UTC time; calling it again moves the end date forward.
    /// </summary>
    public void EndPlan() => EndDate = DateTimeOffset.UtcNow;

    public void SetMoney(Money money) => Money = money.Copy();

    public void SetBillingCycle(BillingCycle billingCycle) => BillingCycle = billingCycle;

    public void SetRenewalDay(int renewalDay) => RenewalDay = renewalDay;
}
