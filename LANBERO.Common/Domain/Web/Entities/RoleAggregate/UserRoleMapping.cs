using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.RoleAggregate;

public class UserRoleMapping : IntegrationEntity
{
    private UserRoleMapping()
    {
    }

    public int RoleId { get; private set; }

    public UserRole Role { get; private set; }

    public User User { get; private set; }

    /// <summary>
    /// Links the user to the seeded role row of the role type by RoleId; Role stays unset.
    /// </summary>
    public static UserRoleMapping Create(User user, UserRoleType roleType) =>
        new() { User = user, RoleId = roleType.Id };
}
