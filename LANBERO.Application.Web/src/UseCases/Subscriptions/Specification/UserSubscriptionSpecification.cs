/*
 * A subscription specification whose only member, Include, adds Plan to the navigation properties
 * to load.
 */
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Specification
{
    public class UserSubscriptionSpecification : BaseSpecification<Subscription>
    {
        private void Include()
        {
            AddInclude(nameof(Subscription.Plan));
        }
    }
}
