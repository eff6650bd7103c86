using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.SubscriptionAggregate;

/// <summary>
/// An organisation's subscription to a plan, with the history of plans it has been on and its invoices.
/// </summary>
public class Subscription : DomainEntity
{
    private const string ActiveStatus = "Active";

    private Subscription()
    {
    }

    public UserOrganisation Organisation { get; private set; }

    public Plan Plan { get; private set; }

    public PlanHistory? CurrentPlanHistory { get; private set; }

    public BillingCycle BillingCycle { get; private set; }

    public string Status { get; private set; } = ActiveStatus;

    public bool RequiresSetup { get; set; }

    public DateTimeOffset StartDate { get; private set; }

    public DateTimeOffset? EndDate { get; private set; }

    public DateTimeOffset NextBillingDate { get; private set; }

    public DateTimeOffset? UnSubscribedOn { get; private set; }

    public DateTimeOffset? TrialStartDate { get; private set; }

    public DateTimeOffset? TrialEndDate { get; private set; }

    public string? PaymentRef { get; private set; }

    public string? PaymentMode { get; private set; }

    public List<PlanHistory> PlanHistories { get; private set; } = new();

    public List<Invoice> Invoices { get; private set; } = new();

    public static Subscription CreateSubscription(UserOrganisation organisation, Plan plan, DateTimeOffset startDate, BillingCycle billingCycle) =>
        new()
        {
            Organisation = organisation,
            Plan = plan,
            StartDate = startDate,
            BillingCycle = billingCycle
        };

    /// <summary>
    /// Moves the subscription to the plan and returns a new plan history for it, priced for the
    /// billing cycle, which the caller stores and makes active. When the subscription is already on
    /// that plan with an active history, nothing changes and that history is returned.
    /// </summary>
    public PlanHistory? SetCurrentPlan(Plan plan)
    {
        if (CurrentPlanHistory is not null && Plan?.Id == plan.Id)
        {
            return CurrentPlanHistory;
        }

        Plan = plan;
        var price = BillingCycle == BillingCycle.Monthly ? plan.MonthlyPrice : plan.YearlyPrice;
        var history = new PlanHistory(DateTimeOffset.UtcNow, this, plan, price, BillingCycle);
        history.SetRenewalDay(StartDate.Day);
        return history;
    }

    public void SetActivePlanHistory(PlanHistory planHistory)
    {
        CurrentPlanHistory = planHistory;
        BillingCycle = planHistory.BillingCycle;
        if (!PlanHistories.Contains(planHistory))
        {
            PlanHistories.Add(planHistory);
        }
    }

    public void SetBillingCycle(BillingCycle billingCycle) => BillingCycle = billingCycle;

    public void SetNextBillingDate(DateTimeOffset nextBillingDate) => NextBillingDate = nextBillingDate;
}
