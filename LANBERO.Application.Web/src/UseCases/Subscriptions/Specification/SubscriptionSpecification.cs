using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Specification
{
    /// <summary>
    /// Loads subscriptions with their Plan and current plan history included so mapping can read them.
    /// </summary>
    public class SubscriptionSpecification : BaseSpecification<Subscription>
    {
        public SubscriptionSpecification(Guid id)
            : base(x => x.Id == id)
        {
            Include();
        }

        /// <summary>
        /// Parameterless form has no filter and matches every subscription.
        /// </summary>
        public SubscriptionSpecification()
        {
            Include();
        }

        private void Include()
        {
            AddInclude(nameof(Subscription.Plan));
            AddInclude(nameof(Subscription.CurrentPlanHistory));
        }
    }
}
