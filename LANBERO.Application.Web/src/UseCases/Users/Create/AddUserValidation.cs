/*
 * Validates AddUserCommand: names and email must be non-empty and at most 100 characters, and
 * AdminUserId and OrgId must be set.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Users.Create;

public class AddUserValidation : AbstractValidator<AddUserCommand>
{
    public AddUserValidation()
    {
        RuleFor(v => v.FirstName).MaximumLength(100).NotEmpty();
        RuleFor(v => v.LastName).MaximumLength(100).NotEmpty();
        RuleFor(v => v.Email).MaximumLength(100).NotEmpty();
        RuleFor(x => x.AdminUserId).NotEmpty();
        RuleFor(x => x.OrgId).NotNull().NotEmpty();
    }
}
