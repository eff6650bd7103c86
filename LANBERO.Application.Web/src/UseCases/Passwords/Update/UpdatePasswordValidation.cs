/*
 * Requires a non-empty UserId, old password and confirmation, and a new password equal to the
 * confirmation; for a Guid, NotEmpty rejects Guid.Empty.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Passwords.Update
{
    public class UpdatePasswordValidation : AbstractValidator<UpdatePasswordCommand>
    {
        public UpdatePasswordValidation()
        {
            RuleFor(x => x.UserId).NotEmpty();
            RuleFor(x => x.OldPassword).NotEmpty();
            RuleFor(x => x.PasswordConfirm).NotEmpty();
            RuleFor(x => x.Password).NotEmpty().Equal(x => x.PasswordConfirm);            
        }
    }
}
