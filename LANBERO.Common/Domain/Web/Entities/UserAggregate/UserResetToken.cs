/*
 * A password reset code for one user, with its expiry time. User.CreateResetCode builds it through
 * the internal constructor, and SetExpired marks it as spent.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities.UserAggregate;

public class UserResetToken : DomainEntity
{
    private UserResetToken()
    {
    }

    internal UserResetToken(User user, string resetCode, DateTimeOffset expiresOn)
    {
        User = user;
        ResetCode = resetCode;
        ExpiresOn = expiresOn;
    }

    public string ResetCode { get; private set; } = string.Empty;

    public DateTimeOffset ExpiresOn { get; private set; }

    public bool Expired { get; private set; }

    public User User { get; private set; }

    /// <summary>
    /// Setting the flag leaves ExpiresOn unchanged.
    /// </summary>
    public void SetExpired() => Expired = true;
}
