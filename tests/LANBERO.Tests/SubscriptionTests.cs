/*
 * Shared step helpers plus tests for adding subscriptions, choosing a plan for an organisation,
 * the payment summary, reading subscriptions and computing the next payment date. Organisations
 * are created through a real signup. Subscriptions are then read back with their plan and plan
 * histories loaded. Histories() flattens the histories into short strings such as "Pro Yearly 100
 * open", so one equality check covers the plan, the billing cycle, the amount and whether each
 * history is still open.
 */
using FluentValidation;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.Common.Extensions;
using LANBERO.Application.Web.UseCases.Plans.Create;
using LANBERO.Application.Web.UseCases.Subscriptions.Create;
using LANBERO.Application.Web.UseCases.Subscriptions.Fetch;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Tests;

/// <summary>
/// Steps shared by the subscription and payment tests, each through the project's own requests.
/// </summary>
internal static class Steps
{
    /// <summary>
    /// Both prices are in EUR, and only the new plan's id is returned to the caller.
    /// </summary>
    public static async Task<Guid> AddPlan(this TestHost host, string name, decimal monthly, decimal yearly) =>
        (await host.Send(new AddPlanCommand
        {
            PlanName = name, PlanDescription = name + " plan", MonthlyCharge = monthly, Currency = "EUR", YearlyCharge = yearly, YearlyCurrency = "EUR"
        })).Id;

    /// <summary>
    /// Signs up under the organisation name "Acme" and reloads the stored user. The null-forgiving
    /// operator assumes the load finds that user.
    /// </summary>
    public static async Task<User> SignUpUser(this TestHost host, string email = "ann@example.com") =>
        (await host.LoadUser(await host.SignUp(email, "Acme")))!;

    /// <summary>
    /// The include paths load the plan and both kinds of history in the same query. Histories() and
    /// the Plan.Name checks read these after the scope has closed.
    /// </summary>
    public static async Task<Subscription> Subscription(this TestHost host, Guid orgId) =>
        (await host.With(uow => uow.GetRepository<Subscription>().SingleAsync(new GenericSpecification<Subscription>(x => x.Organisation.Id == orgId)
            .AddIncludes("Plan", "CurrentPlanHistory.Plan", "PlanHistories.Plan"))))!;

    /// <summary>
    /// The plan histories, oldest first, as plan name, cycle, amount and whether it has ended.
    /// </summary>
    public static List<string> Histories(this Subscription subscription) => subscription.PlanHistories.OrderBy(h => h.StartDate)
        .Select(h => $"{h.Plan.Name} {h.BillingCycle} {h.Money.Amount:0} {(h.EndDate is null ? "open" : "ended")}").ToList();
}

public class SubscriptionTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    [Fact]
    public async Task Adding_a_subscription_stores_it_with_its_first_plan_history()
    {
        var planId = await host.AddPlan("Pro", 10, 100);
        // The organisation is built in memory and handed straight to the command, without being
        // saved first.
        var organisation = new UserOrganisation("Acme", new List<User>());
        var start = DateTimeOffset.UtcNow;

        var id = await host.Send(new AddSubscription { UserOrganisation = organisation, PlanId = planId, StartDate = start, BillingCycle = BillingCycle.Yearly });

        var subscription = await host.Subscription(organisation.Id);
        Assert.Equal(id, subscription.Id);
        // A subscription that has just been added is expected to report RequiresSetup as true.
        Assert.Equal(("Pro", BillingCycle.Yearly, true), (subscription.Plan.Name, subscription.BillingCycle, subscription.RequiresSetup));
        Assert.Equal(["Pro Yearly 100 open"], subscription.Histories());
        Assert.Equal(subscription.PlanHistories[0].Id, subscription.CurrentPlanHistory?.Id);
        // The renewal day is taken from the day of the start date.
        Assert.Equal(start.Day, subscription.PlanHistories[0].RenewalDay);
    }

    [Fact]
    public async Task A_start_date_outside_a_day_back_to_three_months_ahead_is_refused()
    {
        // The allowed window runs from one day back to three months ahead. These two dates fall
        // just outside each end: two days back, and three months plus one day ahead.
        foreach (var start in new[] { DateTimeOffset.UtcNow.AddDays(-2), DateTimeOffset.UtcNow.AddMonths(3).AddDays(1) })
        {
            var error = await Assert.ThrowsAsync<ValidationException>(() => host.Send(new AddSubscription
            {
                UserOrganisation = new UserOrganisation("Acme", new List<User>()), PlanId = Guid.NewGuid(), StartDate = start
            }));
            // There is exactly one error, on StartDate. The random plan id therefore draws no
            // error from the validator.
            Assert.Equal(nameof(AddSubscription.StartDate), Assert.Single(error.Errors).PropertyName);
        }
    }

    [Fact]
    public async Task Selecting_a_plan_subscribes_the_organisation_and_rewrites_the_history_until_it_is_paid()
    {
        var pro = await host.AddPlan("Pro", 10, 100);
        var business = await host.AddPlan("Business", 20, 200);
        var orgId = (await host.SignUpUser()).Organisation.Id;

        var id = await host.Send(new SelectPlanCommand { OrgId = orgId, PlanId = pro, Cycle = BillingCycle.Monthly });
        Assert.Equal(["Pro Monthly 10 open"], (await host.Subscription(orgId)).Histories());

        // Choosing again returns the same id and replaces the one history rather than adding a
        // second one.
        Assert.Equal(id, await host.Send(new SelectPlanCommand { OrgId = orgId, PlanId = business, Cycle = BillingCycle.Yearly }));
        var subscription = await host.Subscription(orgId);
        Assert.Equal(("Business", BillingCycle.Yearly), (subscription.Plan.Name, subscription.BillingCycle));
        Assert.Equal(["Business Yearly 200 open"], subscription.Histories());
        // The current history points at that single rewritten history.
        Assert.Equal(subscription.CurrentPlanHistory!.Id, subscription.PlanHistories[0].Id);
    }

    [Fact]
    public async Task A_paid_plan_chosen_after_signing_up_on_the_free_plan_rewrites_its_one_history()
    {
        // Because a "Free" plan exists, the signup subscribes the organisation to it, with one
        // history that is also the current one.
        await host.AddPlan("Free", 0, 0);
        var pro = await host.AddPlan("Pro", 10, 100);
        var orgId = (await host.SignUpUser()).Organisation.Id;
        var subscription = await host.Subscription(orgId);
        Assert.Equal(Assert.Single(subscription.PlanHistories).Id, subscription.CurrentPlanHistory?.Id);

        // The returned Guid is used here as the payment session id. Another test uses the same
        // kind of value as the subscription id.
        var sessionId = await host.Send(new SelectPlanCommand { OrgId = orgId, PlanId = pro, Cycle = BillingCycle.Yearly });

        // The Free history has been rewritten into the Pro one, so there is still only one
        // history.
        Assert.Equal(["Pro Yearly 100 open"], (await host.Subscription(orgId)).Histories());
        var summary = await host.Send(new GetPaymentSummaryQuery { OrgId = orgId, SessionId = sessionId });
        // The yearly cycle was chosen, so the price is the yearly 100 EUR.
        Assert.Equal((100m, "EUR"), (summary.Price, summary.Currency));
    }

    [Fact]
    public async Task The_payment_summary_shows_the_chosen_plan_and_price_to_its_own_organisation_only()
    {
        var pro = await host.AddPlan("Pro", 10, 100);
        var orgId = (await host.SignUpUser()).Organisation.Id;
        var sessionId = await host.Send(new SelectPlanCommand { OrgId = orgId, PlanId = pro, Cycle = BillingCycle.Yearly });

        var summary = await host.Send(new GetPaymentSummaryQuery { OrgId = orgId, SessionId = sessionId });

        // Description comes from the helper's "<name> plan", and Organisation is the
        // organisation's name.
        Assert.Equal(("Pro", "Pro plan", "Acme", 100m, "EUR", BillingCycle.Yearly, pro, sessionId),
            (summary.Title, summary.Description, summary.Organisation, summary.Price, summary.Currency, summary.BillingCycle, summary.PlanId, summary.Sessionid));
        var otherOrgId = (await host.SignUpUser("bo@example.com")).Organisation.Id;
        // Looking up the session from a different organisation fails with an exception of the
        // exact type Exception.
        var error = await Assert.ThrowsAsync<Exception>(() => host.Send(new GetPaymentSummaryQuery { OrgId = otherOrgId, SessionId = sessionId }));
        Assert.Equal("No subscription found", error.Message);
    }

    [Fact]
    public async Task Subscriptions_are_read_one_by_id_by_page_and_for_a_member_of_the_organisation()
    {
        var pro = await host.AddPlan("Pro", 10, 100);
        var user = await host.SignUpUser();
        var id = await host.Send(new SelectPlanCommand { OrgId = user.Organisation.Id, PlanId = pro, Cycle = BillingCycle.Monthly });
        var other = await host.SignUpUser("bo@example.com");
        await host.Send(new SelectPlanCommand { OrgId = other.Organisation.Id, PlanId = pro, Cycle = BillingCycle.Yearly });

        var one = await host.Send(new GetSubscriptionQuery { Id = id });
        // The fee is the monthly 10, matching the Monthly cycle chosen above.
        Assert.Equal((id, "Pro", "Pro plan", 10m), (one.Id, one.PlanName, one.PlanDescription, one.SubscriptionFees));

        var page = await host.Send(new GetSubscriptionsQuery { PageNumber = 1, PageSize = 1 });
        Assert.Single(page.Items);
        // The total counts both organisations' subscriptions, even though the page holds only one.
        Assert.Equal(2, page.TotalCount);

        var own = await host.Send(new GetUserSubscriptionQuery { OrgId = user.Organisation.Id, UserId = user.Id });
        Assert.Equal((id, 10m), (own.Id, own.SubscriptionFees));
        // A user from another organisation gets an ArgumentNullException instead of a result.
        await Assert.ThrowsAsync<ArgumentNullException>(() => host.Send(new GetUserSubscriptionQuery { OrgId = user.Organisation.Id, UserId = other.Id }));
    }

    [Fact]
    public void The_next_payment_date_is_a_month_or_a_year_on_with_the_day_capped_at_the_month_end()
    {
        // Worked cases: 10 March plus one month gives 10 April, and plus one year gives 10 March
        // 2026. A renewal day of 31 after 31 January gives 28 February, because 2025 is not a leap
        // year.
        var start = new DateTimeOffset(2025, 3, 10, 9, 0, 0, TimeSpan.Zero);
        Assert.Equal(new DateTime(2025, 4, 10), start.GetNextPaymentDate(10, BillingCycle.Monthly).Date);
        Assert.Equal(new DateTime(2026, 3, 10), start.GetNextPaymentDate(10, BillingCycle.Yearly).Date);
        Assert.Equal(new DateTime(2025, 2, 28), new DateTimeOffset(2025, 1, 31, 9, 0, 0, TimeSpan.Zero).GetNextPaymentDate(31, BillingCycle.Monthly).Date);
    }
}
