/*
 * A named group of users that holds role assignments; UserGroupMapping and UserGroupRoleMapping
 * are the join rows that link a group to each of its users and roles.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Domain.Web.Entities.RoleAggregate;

public class UserGroup : IntegrationEntity
{
    private UserGroup()
    {
    }

    public string GroupName { get; private set; } = string.Empty;

    public List<UserGroupMapping> Users { get; private set; } = new();

    public List<UserGroupRoleMapping> Roles { get; private set; } = new();
}

/// <summary>
/// Join row for one user's membership in one group.
/// </summary>
public class UserGroupMapping : IntegrationEntity
{
    private UserGroupMapping()
    {
    }

    public UserGroup Group { get; private set; }

    public User User { get; private set; }
}

/// <summary>
/// Join row that grants one role to one group.
/// </summary>
public class UserGroupRoleMapping : IntegrationEntity
{
    private UserGroupRoleMapping()
    {
    }

    public UserRole Role { get; private set; }

    public UserGroup Group { get; private set; }
}
