/*
 * Selects users by a caller-supplied condition, loading each user's organisation together with
 * that organisation's subscription.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Users.Specification;

public class UserWithSubscriptionSpecification : BaseSpecification<User>
{
    public UserWithSubscriptionSpecification(Expression<Func<User, bool>> criteria) : base(criteria)
    {
        Include();
    }
    void Include()
    {
        AddInclude("Organisation.Subscription");
    }
}
