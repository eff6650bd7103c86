using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace JWTTokenHelper;

public class JwtConfig
{
    public string Audience { get; set; } = string.Empty;
    public string Issuer { get; set; } = string.Empty;

    /// <summary>
    /// The HS256 signing key; at least 32 bytes.
    /// </summary>
    public string JwtKey { get; set; } = string.Empty;
}

public class TokenGenerateContext
{
    public JwtConfig Config { get; set; } = new();
    /// <summary>
    /// Written to the token's exp claim; GenerateToken reads only this, never ExpirySeconds.
    /// </summary>
    public DateTime Expiry { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public int ExpirySeconds { get; set; }
    /// <summary>
    /// Extra (type, value) claims, appended after sub and name in this order; duplicate types are
    /// all kept.
    /// </summary>
    public (string, string)[] ClaimsSource { get; set; } = [];
}

public static class JwtTokenUtility
{
    /// <summary>
    /// Signs a JWT with HS256 carrying the subject, the name and each (type, value) claim.
    /// </summary>
    public static string GenerateToken(TokenGenerateContext context)
    {
        var claims = new List<Claim> { new(JwtRegisteredClaimNames.Sub, context.Subject) };
        // An empty or null name adds no name claim at all, so the token then carries sub plus the
        // extra claims.
        if (!string.IsNullOrEmpty(context.Name))
        {
            claims.Add(new Claim(JwtRegisteredClaimNames.Name, context.Name));
        }
        claims.AddRange(context.ClaimsSource.Select(c => new Claim(c.Item1, c.Item2)));

        // The key bytes are the UTF-8 encoding of JwtKey, so a 32-character ASCII key gives
        // exactly the 32 bytes HS256 needs.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(context.Config.JwtKey));
        var token = new JwtSecurityToken(
            issuer: context.Config.Issuer,
            audience: context.Config.Audience,
            claims: claims,
            notBefore: DateTime.UtcNow,
            expires: context.Expiry,
            signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));

        return new JwtSecurityTokenHandler().WriteToken(token);
    }
}
