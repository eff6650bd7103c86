namespace LANBERO.Shared.Enums;

/// <summary>
/// A permission; also stored as an entity keyed by Id.
/// </summary>
public class PermissionType : CustomEnumeration
{
    /// <summary>
    /// Ids 1 to 5 are the stored entity keys, so renumbering them changes which permission a stored
    /// row means.
    /// </summary>
    public static readonly PermissionType SubscriptionManagement = new(1, nameof(SubscriptionManagement));
    public static readonly PermissionType SubscriptionConfiguration = new(2, nameof(SubscriptionConfiguration));
    public static readonly PermissionType PaymentManagement = new(3, nameof(PaymentManagement));
    public static readonly PermissionType UserManagement = new(4, nameof(UserManagement));
    public static readonly PermissionType SuperUser = new(5, nameof(SuperUser));

    /// <summary>
    /// Public, unlike UserRoleType, so instances other than these five can be built.
    /// </summary>
    public PermissionType(int id, string name) : base(id, name)
    {
    }
}
