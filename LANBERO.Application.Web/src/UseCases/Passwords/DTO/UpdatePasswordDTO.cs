/*
 * Carries the current password, a new password and its confirmation, all three required at
 * initialization.
 */
namespace LANBERO.Application.Web.UseCases.Passwords.DTO
{
    public class UpdatePasswordDTO
    {
        public required string OldPassword { get; set; }
        public required string NewPassword { get; set; }
        public required string ConfirmPassword { get; set; }
    }
}
