/*
 * Requires a non-empty password that exactly equals PasswordConfirm, and a non-empty reset code,
 * for ChangePasswordCommand.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Passwords.Change
{
    public class ChangePasswordValidation : AbstractValidator<ChangePasswordCommand>
    {
        public ChangePasswordValidation()
        {
            RuleFor(x => x.Password).NotEmpty().Equal(x => x.PasswordConfirm);
            
            RuleFor(x=>x.ResetCode).NotEmpty();
        }
    }
}
