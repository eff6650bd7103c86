/*
 * Confirms a Stripe payment for an organisation's subscription and records it. The handler loads
 * the subscription with its plan and current plan history, asks Stripe whether the intent named in
 * the request succeeded, and throws if it did not. On success it clears the setup flag, sets the
 * next billing date and creates a paid invoice for the first billing period. It may also raise a
 * one-time password event for the user, raises a completion event and commits in a single unit of
 * work call.
 */
using MediatR;
using Stripe;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.Common.Extensions;
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;
using LANBERO.Shared.DTOs.Stripe;
using LANBERO.Shared.Enums;
using Invoice = LANBERO.Domain.Web.Entities.SubscriptionAggregate.Invoice;
using Subscription = LANBERO.Domain.Web.Entities.SubscriptionAggregate.Subscription;

namespace LANBERO.Application.Web.UseCases.Payments.Stripe.Commands
{


    public class ConfirmPaymentCommand : IRequest
    {
        public Guid OrgId { get; set; }
        public PaymentSessionStatusRequest PaymentSession { get; set; }
        public Guid UserId { get; set; }

        public class ConfirmPaymentHandler(IUnitOfWork unitOfWork) : RequestHandler<ConfirmPaymentCommand, Subscription>(unitOfWork)
        {
            protected override async Task HandleRequest(ConfirmPaymentCommand request, CancellationToken cancellationToken)
            {
                StripeConfiguration.ApiKey = "YOUR_STRIPE_SECRET_KEY";

                // The payment session's SessionId is matched against the subscription's own Id,
                // scoped to the organisation, and the includes load the navigations read below.
                GenericSpecification<Subscription> spec = new(x => x.Organisation.Id == request.OrgId && x.Id == request.PaymentSession.SessionId);
                spec.AddIncludes("Plan", "Plan.MonthlyPrice", "Organisation", "CurrentPlanHistory");

                Subscription subscription = await repository.SingleAsync(spec);

                bool paymentStatus = await ConfirmPayment(request.PaymentSession.PaymentIntentId, subscription.CurrentPlanHistory.Money.Amount, subscription.RequiresSetup);

                if (!paymentStatus)
                {
                    throw new Exception("Payment not completed");
                }

                subscription.RequiresSetup = false;

                PlanHistory history = subscription.CurrentPlanHistory;

                // The billing date and the invoice period end come from the same calculation on
                // the history's start date, renewal day and billing cycle.
                subscription.SetNextBillingDate(history.StartDate.GetNextPaymentDate(history.RenewalDay, history.BillingCycle));

                Invoice invoice = Invoice.CreateInvoice(subscription.Organisation,
                    subscription,
                    history,
                    history.StartDate.Date,
                    history.Money,
                    history.StartDate.Date,
                    history.StartDate.GetNextPaymentDate(history.RenewalDay, history.BillingCycle).Date
                    );

                // The invoice is due on the plan history start date and is stamped paid at the
                // current UTC time.
                invoice.SetDueDate(history.StartDate).SetPaidOn(DateTimeOffset.UtcNow);

                repository.Update(subscription);
                await unitOfWork.GetRepository<Invoice>(false).Add(invoice);

                IRepository<User> userRepo = unitOfWork.GetRepository<User>(false);

                GenericSpecification<User> userSpec = new(x => x.Organisation.Id == request.OrgId && x.Id == request.UserId);
                userSpec.AddIncludes("UserAccount");

                User? user = await userRepo.SingleAsync(userSpec);
                if (user is not null)
                {
                    // A user with no UserAccount counts as activated, so only an account that is
                    // explicitly not activated gets the one-time password event.
                    bool hasLogin = user.UserAccount?.AccountActivated ?? true;

                    if (!hasLogin)
                    {
                        subscription.AddDomainEvent(new SendOTPEvent(request.UserId));
                    }
                }

                subscription.AddDomainEvent(new SubscriptionCompletedEvent(request.UserId, subscription.Id, invoice.Id));

                // Nothing is persisted until this call, so the subscription update and the new
                // invoice are committed together.
                await unitOfWork.GetResult();


            }

            /// <summary>
            /// With no contract or an unset billing date, the result is one year or one month from
            /// now. A yearly contract moving to monthly goes back 11 months from its next billing
            /// date. A monthly contract moving to yearly goes forward 11 months, and an unchanged
            /// cycle keeps the date.
            /// </summary>
            public DateTimeOffset GetRenewalDate(Subscription? contract, BillingCycle billingCycle)
            {
                if (contract is null || contract.NextBillingDate == DateTimeOffset.MinValue)
                {
                    return billingCycle is BillingCycle.Yearly ? DateTimeOffset.UtcNow.AddYears(1) : DateTimeOffset.UtcNow.AddMonths(1);
                }

                DateTimeOffset currentRenewal = contract.NextBillingDate;

                if (contract.BillingCycle is BillingCycle.Yearly)
                {
                    return billingCycle is BillingCycle.Monthly ? currentRenewal.AddMonths(-11) : currentRenewal;
                }

                return billingCycle is BillingCycle.Yearly ? currentRenewal.AddMonths(11) : currentRenewal;
            }

            private static async Task<bool> ConfirmPayment(string id, decimal amount, bool isSetup)
            {
                // A setup intent is checked only when setup is required and nothing is charged, as
                // for a zero-price plan; any positive amount goes through the payment intent
                // check.
                if (isSetup && amount <= decimal.Zero)
                {
                    return await FetchSetupIntent(id);
                }

                return await FetchPaymentIntent(id, amount);
            }

            private static async Task<bool> FetchPaymentIntent(string id, decimal expectedAmount)
            {
                PaymentIntent paymentIntent = await new PaymentIntentService().GetAsync(id);

                // Success needs the succeeded status and an exact match of the received amount in
                // minor units.
                if (paymentIntent.Status == "succeeded" && paymentIntent.AmountReceived == ConvertDecimalToInt(expectedAmount))
                {
                    return true;
                }

                return false;

            }

            private static async Task<bool> FetchSetupIntent(string id)
            {
                SetupIntent intent = await new SetupIntentService().GetAsync(id);

                if (intent.Status == "succeeded")
                {
                    return true;
                }

                return false;
            }

            private static int ConvertDecimalToInt(decimal value)
            {
                // Converts to minor units, so 19.99 becomes 1999; Math.Round defaults to banker's
                // rounding, so 12.345 gives 1234.
                return (int)(Math.Round(value, 2) * 100);
            }
        }
    }
}
