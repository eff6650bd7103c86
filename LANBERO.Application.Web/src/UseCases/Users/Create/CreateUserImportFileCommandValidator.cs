/*
 * Requires a non-empty FileLocation on top of the organisation rules inherited from
 * OrganisationRequestValidator.
 */
using FluentValidation;
using LANBERO.Application.Web.Common.Validators;

namespace LANBERO.Application.Web.UseCases.Users.Create;

public class CreateUserImportFileCommandValidator : OrganisationRequestValidator<CreateUserImportFileCommand>
{
    public CreateUserImportFileCommandValidator()
    {
        RuleFor(x => x.FileLocation).NotEmpty();
    }
}
