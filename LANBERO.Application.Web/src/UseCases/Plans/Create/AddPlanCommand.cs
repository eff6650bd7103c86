/*
 * Turns a request carrying a plan's name, description, two prices with their currencies and a
 * visibility flag into a new Plan, stores it and returns it mapped to PlanDTO. The handler builds
 * the Money values, creates the plan, sets its visibility, adds it through the repository taken
 * from the unit of work, then passes that unit of work to Result.GetResult.For before mapping.
 * AddPlanValidation holds the field rules for the same request.
 */
using AutoMapper;
using FluentValidation;
using LANBERO.Application.Common;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs.Plans;
using LANBERO.Domain.ValueObjects;
using MediatR;

namespace LANBERO.Application.Web.UseCases.Plans.Create
{
    public class AddPlanCommand : IRequest<PlanDTO>
    {
        public required string PlanName { get; set; }

        public required string PlanDescription { get; set; }

        public required decimal MonthlyCharge { get; set; }

        public required string Currency { get; set; }
        public required decimal YearlyCharge { get; set; }
        public required string YearlyCurrency { get; set; }
        public bool IsPublic { get; set; }     

        public class AddPlanHandler : IRequestHandler<AddPlanCommand, PlanDTO>
        {
            private readonly IRepository<Plan> repository;
            private readonly IUnitOfWork unitOfWork;
            private readonly IMapper mapper;

            public AddPlanHandler(IUnitOfWork unitOfWork, IMapper mapper)
            {
                this.unitOfWork = unitOfWork;
                this.mapper = mapper;
                // The repository comes from the same unit of work that is later handed to
                // Result.GetResult.For, so the added plan and that call share one unit of work.
                repository = unitOfWork.GetRepository<Plan>();
            }

            public async Task<PlanDTO> Handle(AddPlanCommand request, CancellationToken cancellationToken)
            {
                // Monthly and yearly prices are built from separate currency fields, so nothing in
                // this handler requires the two currencies to match.
                var monthlyPrice = Money.Create(request.MonthlyCharge, request.Currency).Value;
                var yearlyPrice = Money.Create(request.YearlyCharge, request.YearlyCurrency).Value;

                var plan = Plan.CreatePlan(request.PlanName, request.PlanDescription, monthlyPrice, yearlyPrice);
                // Visibility is set in both branches, so the stored plan reflects IsPublic
                // whatever CreatePlan itself sets.
                if (request.IsPublic)
                {
                    plan.MakePublic();
                }
                else
                {
                    plan.MakePrivate();
                }

                await repository.Add(plan);
                await Result.GetResult.For(unitOfWork);
                // Mapping happens only after the Result.GetResult.For call has completed.
                return mapper.Map<PlanDTO>(plan);
            }
        }
    }

    public class AddPlanValidation : AbstractValidator<AddPlanCommand>
            {
        public AddPlanValidation()
        {
            // Currency codes must be non-empty and at most three characters, so "EUR" passes and
            // "EURO" fails; charges may be zero but not negative.
            RuleFor(x => x.YearlyCurrency).MaximumLength(3).NotEmpty();
            RuleFor(x => x.YearlyCharge).GreaterThanOrEqualTo(decimal.Zero);

            RuleFor(x => x.Currency).MaximumLength(3).NotEmpty();
            RuleFor(x => x.MonthlyCharge).GreaterThanOrEqualTo(decimal.Zero);

            RuleFor(x => x.PlanDescription).NotEmpty().MaximumLength(250);
            RuleFor(x => x.PlanName).NotEmpty().MaximumLength(150);
        }
    }
}
