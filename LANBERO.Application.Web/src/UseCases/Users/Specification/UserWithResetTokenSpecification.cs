/*
 * Selects a user by id and loads the user's account and roles, with each role entity.
 */
using System.Linq.Expressions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Users.Specification;

public class UserWithResetTokenSpecification : BaseSpecification<User>
{
    /// <summary>
    /// This form also requires the user's organisation to match orgId, so a user of another
    /// organisation is not returned.
    /// </summary>
    public UserWithResetTokenSpecification(Guid id, Guid orgId) : base(x => x.Id == id && x.Organisation.Id == orgId)
    {
        Include();
    }
    public UserWithResetTokenSpecification(Guid id) : base(x => x.Id == id)
    {
        Include();
    }
    void Include()
    {
        AddInclude("UserAccount");
        AddInclude("UserRoles.Role");
    }

}
