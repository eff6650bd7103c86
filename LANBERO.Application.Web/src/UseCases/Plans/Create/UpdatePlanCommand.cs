/*
 * Overwrites an existing plan's visibility, name, description and both prices from a PlanDTO,
 * finding the plan by the DTO's Id. The handler loads the plan through the repository provided by
 * BaseRequestHandler, applies each setter, marks the plan updated and passes the unit of work with
 * the plan's Id to Result<Guid>.GetResult.For. UpdatePlanCommandValidator applies the same length
 * and non-negative price limits as the add path, plus a required Id.
 */
using FluentValidation;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs.Plans;
using LANBERO.Domain.ValueObjects;
using MediatR;
using ValidationException = LANBERO.Application.Common.Exceptions.ValidationException;

namespace LANBERO.Application.Web.UseCases.Plans.Create
{
    public class UpdatePlanCommand : IRequest
    {
        public required PlanDTO PlanDTO { get; set; }

        public class UpdatePlanCommandHandler : BaseRequestHandler<UpdatePlanCommand, Plan>
        {
            public UpdatePlanCommandHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
            }

            protected override async Task HandleRequest(UpdatePlanCommand request, CancellationToken cancellationToken)
            {
                // A missing plan stops the update with a ValidationException before any setter
                // runs, so nothing changes for an unknown Id.
                var plan = await repository.SingleAsync(request.PlanDTO.Id);
                if (plan == null)
                {
                    throw new ValidationException("Plan does not exist");
                }

                if (request.PlanDTO.IsPublic)
                {
                    plan.MakePublic();
                }
                else
                {
                    plan.MakePrivate();
                }

                plan.SetName(request.PlanDTO.Name);
                plan.SetDescription(request.PlanDTO.Description);
                // Every field is replaced from the DTO, each price with its own currency field, so
                // a caller must send the current values of anything it does not mean to change.
                plan.SetMonthlyPrice(Money.Create(request.PlanDTO.MonthlyPrice, request.PlanDTO.MonthlyCurrency).Value);
                plan.SetYearlyPrice(Money.Create(request.PlanDTO.YearlyPrice, request.PlanDTO.YearlyCurrency).Value);

                repository.Update(plan);
                await Result<Guid>.GetResult.For(unitOfWork, plan.Id);               
            }
        }       
    }

    public class UpdatePlanCommandValidator : AbstractValidator<UpdatePlanCommand>
    {
        public UpdatePlanCommandValidator()
        {
            RuleFor(x => x.PlanDTO).NotNull();
            RuleFor(x => x.PlanDTO.Id).NotEmpty();
            RuleFor(x => x.PlanDTO.Description).NotEmpty().MaximumLength(250);
            RuleFor(x => x.PlanDTO.Name).NotEmpty().MaximumLength(150);
            RuleFor(x => x.PlanDTO.MonthlyCurrency).NotEmpty().MaximumLength(3);
            RuleFor(x => x.PlanDTO.YearlyCurrency).NotEmpty().MaximumLength(3);
            RuleFor(x => x.PlanDTO.MonthlyPrice).GreaterThanOrEqualTo(decimal.Zero);
            RuleFor(x => x.PlanDTO.YearlyPrice).GreaterThanOrEqualTo(decimal.Zero);
        }
    }
}
