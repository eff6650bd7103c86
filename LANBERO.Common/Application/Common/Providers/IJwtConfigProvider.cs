/*
 * Supplies the JWT signing key as a string.
 */
namespace LANBERO.Application.Common.Providers;

public interface IJwtConfigProvider
{
    string GetSigningKey();
}
