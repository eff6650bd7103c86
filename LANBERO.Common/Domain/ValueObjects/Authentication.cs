/*
 * Holds the five strings passed to Create and does no work until GetJwtToken. That method either
 * returns a failure Result or builds a token through JwtTokenUtility and wraps it in a UserToken.
 */
using JWTTokenHelper;
using Utilities;

namespace LANBERO.Domain.ValueObjects;

/// <summary>
/// A login attempt: the user's stored BCrypt hash and the password given. Only a matching password
/// gets a token.
/// </summary>
public class Authentication
{
    /// <summary>
    /// One hour, used for both the token's expiry time and the seconds reported in UserToken, so
    /// the two agree.
    /// </summary>
    private const int TokenSeconds = 3600;

    private readonly string userId;
    private readonly string fullName;
    private readonly string email;
    private readonly string passwordHash;
    private readonly string password;

    private Authentication(string userId, string fullName, string email, string passwordHash, string password)
    {
        this.userId = userId;
        this.fullName = fullName;
        this.email = email;
        this.passwordHash = passwordHash;
        this.password = password;
    }

    public static Authentication Create(string userId, string fullName, string email, string passwordHash, string password) =>
        new(userId, fullName, email, passwordHash, password);

    public Result<UserToken> GetJwtToken(JwtConfig config, (string, string)[] claims)
    {
        if (!PasswordUtility.BCryptVerifyPassword(password, passwordHash))
        {
            return Result<UserToken>.Failure("Invalid user name or password");
        }

        // The email claim is appended after the caller's claims, so n claims passed in give n+1 in
        // the token; the subject is the user id and the name is the full name.
        var token = JwtTokenUtility.GenerateToken(new TokenGenerateContext
        {
            Config = config,
            Expiry = DateTime.UtcNow.AddSeconds(TokenSeconds),
            Name = fullName,
            Subject = userId,
            ExpirySeconds = TokenSeconds,
            ClaimsSource = claims.Append(("email", email)).ToArray()
        });

        return Result<UserToken>.Success(UserToken.Create(token, TokenSeconds));
    }
}
