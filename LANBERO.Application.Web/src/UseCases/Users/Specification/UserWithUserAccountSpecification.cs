/*
 * Selects users with their account, organisation and roles loaded. A query can match by id within
 * an organisation, by activation code, or by any caller-supplied condition, and the parameterless
 * form passes no criteria.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Users.Specification;

public class UserWithUserAccountSpecification : BaseSpecification<User>
{
    public UserWithUserAccountSpecification()
    {
        Include();
    }
    public UserWithUserAccountSpecification(Guid id, Guid orgId) : base(x => x.Id == id && x.Organisation.Id == orgId)
    {
        Include();
    }
    /// <summary>
    /// The length check stops an empty argument from matching an empty stored code. For
    /// activationCode "", the equality holds, but Length &gt; 0 fails, so no user matches.
    /// </summary>
    public UserWithUserAccountSpecification(string activationCode) : base(x => x.UserAccount != null && 
        x.UserAccount.ActivationCode == activationCode && x.UserAccount.ActivationCode.Length > 0)
    {
        Include();
    }
    public UserWithUserAccountSpecification(Expression<Func<User, bool>> criteria) : base(criteria)
    {
        Include();
    }

    void Include()
    {
        AddInclude("UserAccount");
        AddInclude(x => x.Organisation);
        AddInclude("UserRoles.Role");

    }
}
