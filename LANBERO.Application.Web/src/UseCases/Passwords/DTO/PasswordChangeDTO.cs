/*
 * Carries a new password, its confirmation and a reset code; required forces initializers to set
 * each.
 */
namespace LANBERO.Application.Web.UseCases.Passwords.DTO
{
    public class PasswordChangeDTO
    {
        public required string Password { get; set; }
        public required string PasswordConfirm { get; set; }
        public required string ResetCode { get; set; }
    }
}
