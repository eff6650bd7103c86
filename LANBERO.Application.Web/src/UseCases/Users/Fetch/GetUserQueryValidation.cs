/*
 * Requires GetUserByIdQuery to carry a non-empty UserId.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Users.Fetch;

public class GetUserQueryValidation : AbstractValidator<GetUserByIdQuery>
{
    public GetUserQueryValidation()
    {
        RuleFor(x => x.UserId).NotEmpty();
    }
}
