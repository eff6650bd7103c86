/*
 * Requires the reset code to be non-null and non-empty; whitespace-only codes also fail NotEmpty.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Passwords.VerifyReset
{
    public class VerifyResetCodeValidation : AbstractValidator<VerifyResetCodeCommand>
    {
        public VerifyResetCodeValidation()
        {
            RuleFor(x => x.ResetCode).NotEmpty();
        }
    }
}
