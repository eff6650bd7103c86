/*
 * Builds an invoice for one billing period of a subscription. Its description is made from the
 * plan name, billing cycle and dates, and every date is stored with a zero offset. Due and paid
 * dates are set afterwards through chainable setters.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;

namespace LANBERO.Domain.Web.Entities.SubscriptionAggregate;

/// <summary>
/// A bill for one period (StartDate to EndDate) of a subscription's plan history.
/// </summary>
public class Invoice : IntegrationEntity
{
    private Invoice()
    {
    }

    public UserOrganisation Organisation { get; private set; }

    public Subscription Subscription { get; private set; }

    public PlanHistory PlanHistory { get; private set; }

    public Money Charge { get; private set; }

    public string InvoiceDescription { get; private set; } = string.Empty;

    public DateTimeOffset InvoiceDate { get; private set; }

    public DateTimeOffset StartDate { get; private set; }

    public DateTimeOffset EndDate { get; private set; }

    public DateTimeOffset? DueOn { get; private set; }

    public DateTimeOffset? PaidOn { get; private set; }

    public static Invoice CreateInvoice(UserOrganisation organisation, Subscription subscription, PlanHistory planHistory,
        DateTime invoiceDate, Money charge, DateTime startDate, DateTime endDate)
    {
        // The plan name comes from the plan history first, then from the subscription's plan, and
        // falls back to the literal "Subscription" when neither gives a name.
        var planName = planHistory.Plan?.Name ?? subscription.Plan?.Name ?? "Subscription";
        var description = $"{planName} ({planHistory.BillingCycle}) {startDate:yyyy-MM-dd} to {endDate:yyyy-MM-dd}";

        // The charge is copied so the invoice owns its own Money, and the description is cut to
        // its first 300 characters.
        return new Invoice
        {
            Organisation = organisation,
            Subscription = subscription,
            PlanHistory = planHistory,
            Charge = charge.Copy(),
            InvoiceDate = AsUtc(invoiceDate),
            StartDate = AsUtc(startDate),
            EndDate = AsUtc(endDate),
            InvoiceDescription = description.Length > 300 ? description[..300] : description
        };
    }

    /// <summary>
    /// Returns the same invoice, so calls chain, as in invoice.SetDueDate(d).SetPaidOn(p).
    /// </summary>
    public Invoice SetDueDate(DateTimeOffset dueOn)
    {
        DueOn = dueOn;
        return this;
    }

    public Invoice SetPaidOn(DateTimeOffset paidOn)
    {
        PaidOn = paidOn;
        return this;
    }

    /// <summary>
    /// Keeps the clock reading and labels it UTC without converting it, so a local 09:00 becomes
    /// 09:00 +00:00. Resetting Kind to Unspecified first lets the zero offset apply to a Local
    /// value, which the DateTimeOffset constructor would otherwise reject.
    /// </summary>
    private static DateTimeOffset AsUtc(DateTime date) =>
        new(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), TimeSpan.Zero);
}
