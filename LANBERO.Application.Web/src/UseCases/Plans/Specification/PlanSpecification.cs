/*
 * Builds Plan specifications with no filter, with a given predicate (optionally paged), with an id
 * match, or with an exact name match that excludes plans without a name; each constructor also
 * calls Include.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;

namespace LANBERO.Application.Web.UseCases.Plans.Specification;

public class PlanSpecification : BaseSpecification<Plan>
{
    public PlanSpecification()
    {
        Include();
    }

    public PlanSpecification(Expression<Func<Plan, bool>> predicate, int page, int quantity) : base(predicate)
    {
        Include();

        // Page and quantity pass unchanged to ApplyPaging, after the predicate is set by the base
        // constructor.
        ApplyPaging(page, quantity);
    }

    public PlanSpecification(Expression<Func<Plan, bool>> predicate) : base(predicate)
    {
        Include();
    }

    public PlanSpecification(Guid id) : base(x => x.Id == id)
    {
        Include();
    }

    public PlanSpecification(string planName) : base(x => x.Name != null && x.Name.Equals(planName))
    {
        Include();
    }

    private void Include()
    {
    }
}
