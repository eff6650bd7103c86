namespace LANBERO.Domain.ValueObjects;

/// <summary>
/// A signed token and the number of seconds it stays valid.
/// </summary>
public class UserToken
{
    private UserToken(string token, int expiresIn)
    {
        Token = token;
        ExpiresIn = expiresIn;
    }

    public string Token { get; }
    public int ExpiresIn { get; }

    public static UserToken Create(string token, int expiresIn) => new(token, expiresIn);
}
