/*
 * Requires non-empty plan, user and config ids, a currency of one to three characters such as
 * "USD", and a charge of zero or more.
 */
using FluentValidation;

namespace LANBERO.Application.Web.UseCases.Payments.Create
{
    public class AddPaymentValidation : AbstractValidator<AddPayment>
    {
        public AddPaymentValidation()
        {
            RuleFor(x => x.PlanId).NotEmpty();
            RuleFor(x => x.UserId).NotEmpty();
            RuleFor(x=>x.PaymentConfigId).NotEmpty();
            RuleFor(x => x.Currency).NotEmpty().MaximumLength(3);
            RuleFor(x => x.Charge).GreaterThanOrEqualTo(0);
        }
    }
}
