/*
 * Queries users by an optional criteria expression and an optional filter string, both handed to
 * the base specification.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Users.Specification;


public class UserSpecification : BaseSpecification<User>
{
    public UserSpecification(Expression<Func<User, bool>> criteria, string queryFilter = null) : base(criteria, queryFilter)
    {
        Include();
    }
    public UserSpecification(string queryFilter = null) : base(queryFilter)
    {
        Include();
    }
    /// <summary>
    /// Both constructors call this, so every query loads the user's account and organisation.
    /// </summary>
    private void Include()
    {
        AddInclude("UserAccount");
        AddInclude(x=>x.Organisation);
    }
}
