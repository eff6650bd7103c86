using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.UseCases.PaymentConfigUseCase.Commands.AddConfig;
using LANBERO.Application.Web.UseCases.PaymentConfigUseCase.Queries.GetDefault;
using LANBERO.Application.Web.UseCases.PaymentConfiguration.Commands;
using LANBERO.Application.Web.UseCases.Payments.Create;
using LANBERO.Application.Web.UseCases.Payments.Stripe.Commands;
using LANBERO.Application.Web.UseCases.Subscriptions.Fetch;
using LANBERO.Application.Web.UseCases.Users.Signup;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Web.Common.Payment;
using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Stripe;
using LANBERO.Shared.Enums;
using LANBERO.Shared.Payment.Models;

namespace LANBERO.Tests;

/// <summary>
/// Payments, with the Stripe stand-in plugged in. Stripe's configuration is global, so every test
/// that confirms a payment stays in this class, whose tests xunit runs one after another.
/// </summary>
public class PaymentTests : IDisposable
{
    private readonly TestHost host = new();
    private readonly StripeStandIn.StripeStandIn stripe = new();

    public PaymentTests() => stripe.Plug();

    public void Dispose() => host.Dispose();

    private async Task<(User User, Guid SessionId)> ChoosePro(BillingCycle cycle = BillingCycle.Monthly)
    {
        var pro = await host.AddPlan("Pro", 10, 100);
        var user = await host.SignUp();
        return (user, await host.Send(new SelectPlanCommand { OrgId = user.Organisation.Id, PlanId = pro, Cycle = cycle }));
    }

    private Task Confirm(User user, Guid sessionId, string intentId) => host.Send(new ConfirmPaymentCommand
    {
        OrgId = user.Organisation.Id, UserId = user.Id, PaymentSession = new PaymentSessionStatusRequest { SessionId = sessionId, PaymentIntentId = intentId }
    });

    [Fact]
    public async Task An_unpaid_intent_fails_the_confirmation_and_changes_nothing()
    {
        var (user, sessionId) = await ChoosePro();
        var outbox = await host.With(uow => uow.GetRepository<IntegrationOutBox>().Count());

        var error = await Assert.ThrowsAsync<Exception>(() => Confirm(user, sessionId, "pi_unpaid"));

        Assert.Equal("Payment not completed", error.Message);
        var subscription = await host.Subscription(user.Organisation.Id);
        Assert.True(subscription.RequiresSetup);
        Assert.Equal(DateTimeOffset.MinValue, subscription.NextBillingDate);
        Assert.Equal(0, await host.With(uow => uow.GetRepository<Invoice>().Count()));
        Assert.Equal(outbox, await host.With(uow => uow.GetRepository<IntegrationOutBox>().Count()));
    }

    [Fact]
    public async Task A_paid_intent_completes_the_subscription_writes_the_invoice_and_sends_the_otp_and_completion_emails()
    {
        var (user, sessionId) = await ChoosePro();
        await host.ProcessOutbox();
        stripe.SetPaid("pi_paid", 1000);

        await Confirm(user, sessionId, "pi_paid");

        var subscription = await host.Subscription(user.Organisation.Id);
        Assert.False(subscription.RequiresSetup);
        var start = subscription.CurrentPlanHistory!.StartDate;
        Assert.Equal(start.AddMonths(1).Date, subscription.NextBillingDate.Date);
        var invoice = Assert.Single((await host.Send(new GetSubscriptionInvoices { OrgId = user.Organisation.Id, UserId = user.Id })).Items);
        Assert.Equal((10m, "EUR"), (invoice.Amount, invoice.Currency));

        Assert.Equal(2, await host.ProcessOutbox());
        Assert.Single(host.Mails(), m => m.Contains("Subject: Account OTP") && m.Contains("ann@example.com"));
        Assert.Single(host.Mails(), m => m.Contains("Subject: Subscription Completed") && m.Contains("ann@example.com"));
    }

    [Fact]
    public async Task A_cycle_change_without_a_plan_change_ends_the_paid_history_and_starts_a_new_one()
    {
        var (user, sessionId) = await ChoosePro();
        stripe.SetPaid("pi_paid", 1000);
        await Confirm(user, sessionId, "pi_paid");
        var planId = (await host.Subscription(user.Organisation.Id)).Plan.Id;

        await host.Send(new SelectPlanCommand { OrgId = user.Organisation.Id, PlanId = planId, Cycle = BillingCycle.Yearly });
        await host.Send(new SelectPlanCommand { OrgId = user.Organisation.Id, PlanId = planId, Cycle = BillingCycle.Yearly });

        Assert.Equal(["Pro Monthly 10 ended", "Pro Yearly 100 open"], (await host.Subscription(user.Organisation.Id)).Histories());
        var summary = await host.Send(new GetPaymentSummaryQuery { OrgId = user.Organisation.Id, SessionId = sessionId });
        Assert.Equal((BillingCycle.Yearly, 100m), (summary.BillingCycle, summary.Price));
    }
}
