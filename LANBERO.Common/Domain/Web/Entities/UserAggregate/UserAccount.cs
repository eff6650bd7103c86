using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities.UserAggregate;

/// <summary>
/// A user's login: password hash, activation code, OTP and lock state.
/// A new account is locked and not activated; its password-set period starts at creation.
/// </summary>
public class UserAccount : IntegrationEntity
{
    private UserAccount()
    {
    }

    public UserAccount(string activationCode, string passwordHash)
    {
        ActivationCode = activationCode;
        Password = passwordHash;
        AccountLocked = true;
        AccountActivatedOn = CreatedOn;
    }

    /// <summary>The owning user's id (the key of the one-to-one with User).</summary>
    public Guid UserId { get; private set; }

    public string ActivationCode { get; private set; } = string.Empty;

    public string? OTPCode { get; private set; }

    public string? Password { get; private set; }

    public string? PasswordSalt { get; private set; }

    public bool AccountActivated { get; private set; }

    public bool AccountLocked { get; private set; }

    public DateTimeOffset? AccountActivatedOn { get; private set; }

    public DateTimeOffset? EmailNotifiedOn { get; private set; }

    public DateTimeOffset? LastLoginOn { get; private set; }

    public void SetOTPCode(string otpCode) => OTPCode = otpCode;

    internal void SetPassword(string passwordHash) => Password = passwordHash;

    internal void SetLocked(bool locked) => AccountLocked = locked;

    internal void SetActivated(bool activated) => AccountActivated = activated;

    internal void SetActivatedOn(DateTimeOffset activatedOn) => AccountActivatedOn = activatedOn;
}
