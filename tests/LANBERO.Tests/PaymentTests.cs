/*
 * Drives subscription payments: choosing a paid plan, confirming a Stripe payment intent,
 * recording direct payments that upgrade a subscription, and storing gateway and payment-item
 * configuration. Each instance gets its own host and its own stripe object, plugged in by the
 * constructor. SetPaid marks an intent id as paid before Confirm sends it. ChoosePro and Payment
 * build the requests these tests repeat. Histories renders the plan history as "name cycle price
 * ended/open" strings so whole histories can be compared at once.
 */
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
    /// <summary>
    /// Plug runs in the constructor, before any test body, so every Stripe call a test makes
    /// reaches this object.
    /// </summary>
    private readonly StripeStandIn.StripeStandIn stripe = new();

    public PaymentTests() => stripe.Plug();

    public void Dispose() => host.Dispose();

    /// <summary>
    /// Pro costs 10 monthly and 100 yearly. SelectPlanCommand returns the payment session id that
    /// Confirm and GetPaymentSummaryQuery use later.
    /// </summary>
    private async Task<(User User, Guid SessionId)> ChoosePro(BillingCycle cycle = BillingCycle.Monthly)
    {
        var pro = await host.AddPlan("Pro", 10, 100);
        var user = await host.SignUpUser();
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
        // Outbox rows are counted after the plan selection, so the later comparison isolates any
        // rows added by the failed confirmation.
        var outbox = await host.With(uow => uow.GetRepository<IntegrationOutBox>().Count());

        // pi_unpaid was never passed to SetPaid, so the confirmation throws a plain Exception.
        var error = await Assert.ThrowsAsync<Exception>(() => Confirm(user, sessionId, "pi_unpaid"));

        Assert.Equal("Payment not completed", error.Message);
        var subscription = await host.Subscription(user.Organisation.Id);
        Assert.True(subscription.RequiresSetup);
        // RequiresSetup still true and NextBillingDate still MinValue show that the subscription
        // was not advanced.
        Assert.Equal(DateTimeOffset.MinValue, subscription.NextBillingDate);
        Assert.Equal(0, await host.With(uow => uow.GetRepository<Invoice>().Count()));
        Assert.Equal(outbox, await host.With(uow => uow.GetRepository<IntegrationOutBox>().Count()));
    }

    [Fact]
    public async Task A_paid_intent_completes_the_subscription_writes_the_invoice_and_sends_the_otp_and_completion_emails()
    {
        var (user, sessionId) = await ChoosePro();
        // The sign-up event is drained first, so the later count of 2 covers only the OTP and
        // completion events.
        await host.ProcessOutbox();
        stripe.SetPaid("pi_paid", 1000);

        await Confirm(user, sessionId, "pi_paid");

        var subscription = await host.Subscription(user.Organisation.Id);
        Assert.False(subscription.RequiresSetup);
        var start = subscription.CurrentPlanHistory!.StartDate;
        // With a monthly cycle, the next billing date is one month after the history's start. Only
        // the date parts are compared, so the time of day does not matter.
        Assert.Equal(start.AddMonths(1).Date, subscription.NextBillingDate.Date);
        var invoice = Assert.Single((await host.Send(new GetSubscriptionInvoices { OrgId = user.Organisation.Id, UserId = user.Id })).Items);
        // The invoice carries the Pro monthly price of 10 in EUR.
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

        // The same selection is sent twice. The expected result of exactly two histories shows
        // that the repeat neither ends the yearly history nor adds a third.
        await host.Send(new SelectPlanCommand { OrgId = user.Organisation.Id, PlanId = planId, Cycle = BillingCycle.Yearly });
        await host.Send(new SelectPlanCommand { OrgId = user.Organisation.Id, PlanId = planId, Cycle = BillingCycle.Yearly });

        Assert.Equal(["Pro Monthly 10 ended", "Pro Yearly 100 open"], (await host.Subscription(user.Organisation.Id)).Histories());
        // The summary for the original session now shows the yearly cycle and its price of 100.
        var summary = await host.Send(new GetPaymentSummaryQuery { OrgId = user.Organisation.Id, SessionId = sessionId });
        Assert.Equal((BillingCycle.Yearly, 100m), (summary.BillingCycle, summary.Price));
    }

    [Fact]
    public async Task A_completed_payment_upgrades_the_subscription_and_a_pending_one_does_not()
    {
        await host.AddPlan("Free", 0, 0);
        var business = await host.AddPlan("Business", 20, 200);
        var user = await host.SignUpUser();
        var configId = await AddStripeConfig();

        // A pending payment still returns a reference starting with PAY, but the Free history
        // stays open and no upgrade happens.
        var reference = await host.Send(Payment(user, business, configId, isPending: true));
        Assert.StartsWith("PAY", reference);
        Assert.Equal(["Free Monthly 0 open"], (await host.Subscription(user.Organisation.Id)).Histories());

        await host.Send(Payment(user, business, configId, isPending: false));

        var subscription = await host.Subscription(user.Organisation.Id);
        Assert.Equal("Business", subscription.Plan.Name);
        Assert.Equal(["Free Monthly 0 ended", "Business Monthly 20 open"], subscription.Histories());
        // SubscriptionFees reads 20 after the upgrade to Business.
        Assert.Equal(20m, (await host.Send(new GetSubscriptionQuery { Id = subscription.Id })).SubscriptionFees);
        var payments = await host.With(uow => uow.GetRepository<Payment>().Find(new GenericSpecification<Payment>(x => true).AddIncludes("PaymentConfig")));
        Assert.All(payments, p => Assert.Equal("Stripe", p.PaymentConfig!.Name));
    }

    [Fact]
    public async Task A_second_upgrade_of_the_same_subscription_ends_the_first()
    {
        await host.AddPlan("Free", 0, 0);
        var pro = await host.AddPlan("Pro", 10, 100);
        var business = await host.AddPlan("Business", 20, 200);
        var user = await host.SignUpUser();
        var configId = await AddStripeConfig();

        await host.Send(Payment(user, pro, configId, isPending: false));
        await host.Send(Payment(user, business, configId, isPending: false));
        // The repeated Business payment must still leave exactly one open history, and it must be
        // the one CurrentPlanHistory points at.
        await host.Send(Payment(user, business, configId, isPending: false));

        var subscription = await host.Subscription(user.Organisation.Id);
        Assert.Equal(["Free Monthly 0 ended", "Pro Monthly 10 ended", "Business Monthly 20 open"], subscription.Histories());
        Assert.Equal(subscription.PlanHistories.Single(h => h.EndDate is null).Id, subscription.CurrentPlanHistory!.Id);
    }

    [Fact]
    public async Task The_first_gateway_configuration_stored_is_read_back_as_the_default()
    {
        await AddStripeConfig();
        // Adyen is stored second, so the default that is read back is the earlier Stripe row.
        await host.Send(new AddConfigCommand { PaymentGateway = new PaymentGateway { Name = "Adyen", GatewayType = "AdyenGateway", Settings = new() } });

        var gateway = await host.Send(new GetDefaultConfigQuery());

        Assert.Equal(("Stripe", "Card payments", "StripeGateway"), (gateway.Name, gateway.Description, gateway.GatewayType));
        Assert.Equal("pk_test", gateway.Settings["PublishableKey"]);
    }

    [Fact]
    public async Task A_payment_item_is_stored_with_its_configuration_rows()
    {
        // Each settings key is stored as its own configuration row on the item.
        await host.Send(new CreatePaymentItem
        {
            Name = "Card", PaymentType = PaymentType.Card, IsActive = true,
            PaymentConfig = new BasePayment { Settings = new() { ["Currency"] = "EUR", ["Capture"] = "auto" } }
        });

        var item = await host.With(uow => uow.GetRepository<PaymentItem>().SingleAsync(new GenericSpecification<PaymentItem>(x => true).AddIncludes("Config")));
        Assert.Equal(("Card", PaymentType.Card), (item!.Name, item.PaymentType));
        // The rows are compared as sorted key=value strings because their storage order is not
        // asserted.
        Assert.Equal(["Capture=auto", "Currency=EUR"], item.Config.Select(c => $"{c.Key}={c.Value}").Order());
    }

    private async Task<Guid> AddStripeConfig()
    {
        await host.Send(new AddConfigCommand
        {
            PaymentGateway = new PaymentGateway { Name = "Stripe", Description = "Card payments", GatewayType = "StripeGateway", Settings = new() { ["PublishableKey"] = "pk_test" } }
        });
        // SingleAsync with x => true only works while this is the only configuration stored in the
        // test.
        return (await host.With(uow => uow.GetRepository<PaymentConfig>().SingleAsync(x => true)))!.Id;
    }

    /// <summary>
    /// Charge 20 and the monthly cycle are fixed; only the plan and IsPending differ between calls.
    /// </summary>
    private static AddPayment Payment(User user, Guid planId, Guid configId, bool isPending) => new()
    {
        Charge = 20, Currency = "EUR", UserId = user.Id, PlanId = planId, IsPending = isPending, BillingCycle = BillingCycle.Monthly, PaymentConfigId = configId
    };
}
