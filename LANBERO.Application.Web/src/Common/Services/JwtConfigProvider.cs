using JWTTokenHelper;
using LANBERO.Application.Common.Providers;

namespace LANBERO.Application.Web.Common.Services;

/// <summary>
/// Hands out the signing key of the registered JwtConfig.
/// </summary>
public class JwtConfigProvider(JwtConfig config) : IJwtConfigProvider
{
    public string GetSigningKey() => config.JwtKey;
}
