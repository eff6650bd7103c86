/*
 * Selects the plan histories of one subscription with the latest StartDate first, so the first row
 * is the current one; Include only sets that ordering.
 */
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Specification
{
    public class GetCurrentPlanHistorySpecification : BaseSpecification<PlanHistory>
    {
        public GetCurrentPlanHistorySpecification(Guid subscriptionId)
            : base(x => x.Subscription.Id == subscriptionId)
        {
            Include();
        }

        private void Include()
        {
            ApplyOrderByDescending(x => x.StartDate);
        }
    }
}
