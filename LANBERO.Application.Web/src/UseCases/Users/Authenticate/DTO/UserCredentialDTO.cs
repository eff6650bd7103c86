/*
 * A user name and password, both of which must be set on creation.
 */
namespace LANBERO.Application.Web.UseCases.Users.Authenticate.DTO;

public class UserCredentialDTO
{
    public required string UserName { get; set; }
    public required string Password { get; set; }
}
