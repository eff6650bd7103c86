using LANBERO.Domain.Common;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.RoleAggregate;

public class RolePermission : IntegrationEntity
{
    private RolePermission()
    {
    }

    public int UserRoleTypeId { get; private set; }

    public UserRole UserRoleType { get; private set; }

    public int PermissionTypeId { get; private set; }

    public PermissionType PermissionType { get; private set; }

    /// <summary>
    /// A seed row: the ids only, with a key and creation time fixed by the two ids.
    /// </summary>
    public static RolePermission GetSeed(int userRoleTypeId, int permissionTypeId) =>
        new()
        {
            Id = new Guid(userRoleTypeId, 0, 0, BitConverter.GetBytes((long)permissionTypeId)),
            CreatedOn = DateTimeOffset.UnixEpoch,
            UserRoleTypeId = userRoleTypeId,
            PermissionTypeId = permissionTypeId
        };
}
