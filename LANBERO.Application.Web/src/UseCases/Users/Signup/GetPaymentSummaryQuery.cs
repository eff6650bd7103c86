/*
 * Builds a subscription's payment summary. It loads the organisation only for its name, then the
 * subscription matching both the organisation and the session id, with its plan and current plan
 * history, and copies their fields into the response. If either lookup finds nothing, it throws.
 * If there is no plan history, the currency is empty and the price is zero.
 */
using MediatR;
using System.Linq.Expressions;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs;

namespace LANBERO.Application.Web.UseCases.Users.Signup;

/// <summary>
/// Builds the payment summary for one subscription, found by organisation and session id.
/// </summary>
public class GetPaymentSummaryQuery : IRequest<PaymentSummaryResponse>
{
    public Guid OrgId { get; set; }
    /// <summary>
    /// This is the subscription id that the plan selection returns.
    /// </summary>
    public Guid SessionId { get; set; }

    public class GetPaymentSummaryHandler : RequestHandler<GetPaymentSummaryQuery, Subscription, PaymentSummaryResponse>
    {
        public GetPaymentSummaryHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        protected override async Task<PaymentSummaryResponse> HandleRequest(GetPaymentSummaryQuery request, CancellationToken cancellationToken)
        {
            // The organisation is read only to supply its name for the summary.
            var organisation = await unitOfWork.GetRepository<UserOrganisation>().SingleAsync(request.OrgId) ?? throw new Exception("No subscription found");

            // Requiring both ids stops one organisation from reading another's subscription
            // through a known session id.
            var spec = new GenericSpecification<Subscription>(x=>x.Organisation.Id == request.OrgId && x.Id == request.SessionId);
            // The response reads Plan and CurrentPlanHistory, so both are loaded with the
            // subscription.
            spec.AddIncludes(["Plan", "CurrentPlanHistory"]);

            var subscription = await repository.SingleAsync(spec) ?? throw new Exception("No subscription found");

            // Price and Currency come from the current plan history, not the plan, so they follow
            // the chosen cycle. For example, a non-Monthly cycle shows the plan's YearlyPrice.
            return new PaymentSummaryResponse()
            {
                Currency = subscription.CurrentPlanHistory?.Money.Currency ?? string.Empty,
                BillingCycle = subscription.BillingCycle,
                Description = subscription.Plan.Description,
                Organisation = organisation.Name,
                Title = subscription.Plan.Name,
                PlanId = subscription.Plan.Id,
                Price = subscription.CurrentPlanHistory?.Money.Amount ?? 0.0m,
                Sessionid = subscription.Id,
            };
        }
    }
}
