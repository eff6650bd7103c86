/*
 * Only requires the email address to be non-empty; its format is not checked here.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Passwords.Reset
{
    public class ResetPasswordValidation : AbstractValidator<ResetPasswordCommand>
    {
        public ResetPasswordValidation()
        {
            RuleFor(x => x.EmailAddress).NotEmpty();
        }
    }
}
