/*
 * Rejects a GetClientQuery whose ClientId is empty.
 */
using FluentValidation;


namespace LANBERO.Application.Web.UseCases.Clients.Fetch;

public class GetClientValidation : AbstractValidator<GetClientQuery>
{
    public GetClientValidation()
    {
        RuleFor(x => x.ClientId).NotEmpty();
    }
}
