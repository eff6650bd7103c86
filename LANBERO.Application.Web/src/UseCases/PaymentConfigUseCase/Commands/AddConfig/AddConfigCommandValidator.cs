/*
 * Only demands a non-null PaymentGateway; none of its own fields are checked here.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.PaymentConfigUseCase.Commands.AddConfig
{
    public class AddConfigCommandValidator : AbstractValidator<AddConfigCommand>
    {
        public AddConfigCommandValidator()
        {
            RuleFor(x => x.PaymentGateway).NotNull();
        }
    }
}
