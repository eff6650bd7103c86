/*
 * Requires PageNumber and PageSize of at least 1 and a non-empty OrganisationId. A PageSize of 0,
 * for example, fails with the PageSize message.
 */
using FluentValidation;
using LANBERO.Application.Web.UseCases.Users.Specification;

namespace LANBERO.Application.Web.UseCases.Users.Fetch;

public class GetUsersValidation : AbstractValidator<GetUsersQuery>
{
    public GetUsersValidation()
    {
        RuleFor(v => v.PageNumber).GreaterThanOrEqualTo(1).WithMessage("PageNumber at least greater than or equal to 1.");
        RuleFor(v => v.PageSize).GreaterThanOrEqualTo(1).WithMessage("PageSize at least greater than or equal to 1.");
        RuleFor(x => x.OrganisationId).NotEmpty();
    }
}
