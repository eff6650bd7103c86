using LANBERO.Domain.Common;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Events;

/// <summary>
/// Published to resolve a role name; the handler fills in the request's UserRole.
/// </summary>
public class GetUserRoleTypeEvent : DomainEvent
{
    public GetUserRoleTypeEvent(UserRoleTypeRequest roleRequest)
    {
        RoleRequest = roleRequest;
    }

    public UserRoleTypeRequest RoleRequest { get; }
}

public class UserRoleTypeRequest
{
    public UserRoleTypeRequest(string roleName)
    {
        RoleName = roleName;
    }

    public string RoleName { get; }

    public UserRoleType? UserRole { get; private set; }

    public void SetRole(UserRoleType role) => UserRole = role;
}
