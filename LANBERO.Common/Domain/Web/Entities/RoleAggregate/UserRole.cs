namespace LANBERO.Domain.Web.Entities.RoleAggregate;

/// <summary>
/// The stored row of a UserRoleType (same Id and Name), seeded from the enumeration.
/// </summary>
public class UserRole
{
    private UserRole()
    {
    }

    public UserRole(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public int Id { get; private set; }

    public string Name { get; private set; } = string.Empty;

    public List<RolePermission> Permissions { get; private set; } = new();

    public List<UserGroupRoleMapping> Groups { get; private set; } = new();

    public List<UserRoleMapping> Users { get; private set; } = new();
}
