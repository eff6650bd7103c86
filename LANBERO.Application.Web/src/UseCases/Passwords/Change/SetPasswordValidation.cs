/*
 * Same rules as for ChangePasswordCommand: a non-empty password equal to PasswordConfirm and a
 * non-empty ResetCode; IsOTP is not checked.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Passwords.Change
{
    public class SetPasswordValidation : AbstractValidator<SetPasswordCommand>
    {
        public SetPasswordValidation()
        {
            RuleFor(x => x.Password).NotEmpty().Equal(x => x.PasswordConfirm);

            RuleFor(x => x.ResetCode).NotEmpty();
        }
    }
}
