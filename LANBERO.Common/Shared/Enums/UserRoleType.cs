namespace LANBERO.Shared.Enums;

public class UserRoleType : CustomEnumeration
{
    /// <summary>
    /// Roles are matched by these names; AddUserCommand drops names not listed here, as the tests
    /// show.
    /// </summary>
    public static readonly UserRoleType Admin = new(1, nameof(Admin));
    public static readonly UserRoleType Subscriber = new(2, nameof(Subscriber));
    public static readonly UserRoleType SuperAdmin = new(3, nameof(SuperAdmin));

    /// <summary>
    /// Private, so these three are the only roles this type creates.
    /// </summary>
    private UserRoleType(int id, string name) : base(id, name)
    {
    }
}
