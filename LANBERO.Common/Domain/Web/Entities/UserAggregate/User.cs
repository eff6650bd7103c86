/*
 * A user with an optional login account, role and group mappings, and password reset codes.
 * Account operations go through RequireAccount, so they throw InvalidOperationException until
 * AddUserAccount has supplied an account. The constructor also registers the user in the
 * organisation's Users list, which keeps both sides of the link in step.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.RoleAggregate;

namespace LANBERO.Domain.Web.Entities.UserAggregate;

/// <summary>
/// A user of an organisation, with the login account, roles, groups and password reset tokens.
/// </summary>
public class User : DomainEntity
{
    /// <summary>How long a password reset code stays valid.</summary>
    private static readonly TimeSpan ResetCodeLifetime = TimeSpan.FromMinutes(30);

    private User()
    {
    }

    public User(string firstName, string lastName, EmailAddress emailAddress, UserOrganisation organisation)
    {
        FirstName = firstName;
        LastName = lastName;
        EmailAddress = emailAddress;
        Organisation = organisation;
        // Adds the user to the organisation's list, so both ends of the relation agree without a
        // separate call; two users built with the same organisation both appear there.
        organisation.Users.Add(this);
    }

    public string FirstName { get; private set; } = string.Empty;

    public string LastName { get; private set; } = string.Empty;

    public EmailAddress EmailAddress { get; private set; }

    public UserOrganisation Organisation { get; private set; }

    public UserAccount? UserAccount { get; private set; }

    public List<UserRoleMapping> UserRoles { get; private set; } = new();

    public List<UserGroupMapping> UserGroups { get; private set; } = new();

    public List<UserResetToken> ResetTokens { get; private set; } = new();

    public void SetId(Guid id) => Id = id;

    public void SetFirstName(string firstName) => FirstName = firstName;

    public void SetLastName(string lastName) => LastName = lastName;

    public void AddUserAccount(UserAccount userAccount) => UserAccount = userAccount;

    public void AddRole(UserRoleMapping role) => UserRoles.Add(role);

    /// <summary>
    /// Takes a password that is already hashed; nothing here hashes it.
    /// </summary>
    public void UpdatePassword(string passwordHash) => RequireAccount().SetPassword(passwordHash);

    public void UnLockAccount() => RequireAccount().SetLocked(false);

    /// <summary>
    /// SetAccountLock(false) has the same effect as UnLockAccount.
    /// </summary>
    public void SetAccountLock(bool locked) => RequireAccount().SetLocked(locked);

    /// <summary>
    /// Marking the e-mail verified sets the account as activated; it does not change the lock.
    /// </summary>
    public void SetEmailVerified(bool verified) => RequireAccount().SetActivated(verified);

    /// <summary>
    /// Opens the period in which a password may be set with the account's activation code or OTP.
    /// </summary>
    public void UnLockPassword() => RequireAccount().SetActivatedOn(DateTimeOffset.UtcNow);

    /// <summary>
    /// Each call adds a new token and leaves older ones as they are; a code created at 10:00 UTC
    /// expires at 10:30 UTC.
    /// </summary>
    public UserResetToken CreateResetCode(string code)
    {
        var token = new UserResetToken(this, code, DateTimeOffset.UtcNow.Add(ResetCodeLifetime));
        ResetTokens.Add(token);
        return token;
    }

    private UserAccount RequireAccount() =>
        UserAccount ?? throw new InvalidOperationException("The user has no account.");
}
