/*
 * Reusable validator for any request type derived from OrganisationRequest; it requires OrgId to
 * be neither null nor empty.
 */
using FluentValidation;
using LANBERO.Application.Web.UseCases;

namespace LANBERO.Application.Web.Common.Validators;
public class OrganisationRequestValidator<T> : AbstractValidator<T> where T : OrganisationRequest
{
    public OrganisationRequestValidator()
    {
        RuleFor(x => x.OrgId)
            .NotNull()
            .NotEmpty();
    }
}
