namespace LANBERO.Shared.Enums;

/// <summary>
/// Limits how many users an organisation on the plan may have.
/// </summary>
public class UserLimitFeature : FeatureType
{
    public static readonly UserLimitFeature UserLimit = new(1, nameof(UserLimit));

    public UserLimitFeature(int id, string name) : base(id, name)
    {
    }

    public int MaxUsers { get; set; }
}
