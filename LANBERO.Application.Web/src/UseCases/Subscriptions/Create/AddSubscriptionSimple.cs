/*
 * Creates a subscription for an organisation on a given plan. The handler loads the plan and
 * builds the subscription from the organisation, plan, start date and billing cycle. It sets that
 * plan as current, which may yield a PlanHistory entry, marks the subscription as needing setup
 * and adds both records. After saving, it links any history entry as the active one in a second
 * save and returns the id. The validator requires an organisation, a plan id and a start date
 * within set bounds.
 */
using FluentValidation;
using LANBERO.Application.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Create;

public class AddSubscription : IRequest<Guid>
{
    public UserOrganisation UserOrganisation { get; set; } = default!;

    public Guid PlanId { get; set; }

    public DateTimeOffset StartDate { get; set; }

    public BillingCycle BillingCycle { get; set; }

    public class AddSubscriptionHandler : IRequestHandler<AddSubscription, Guid>
    {
        private readonly IUnitOfWork unitOfWork;

        private readonly IRepository<Subscription> repository;

        private readonly IRepository<Plan> planRepository;

        private readonly IRepository<PlanHistory> planHistoryRepository;

        public AddSubscriptionHandler(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
            // All three repositories come from the one unit of work that the saves below commit.
            repository = unitOfWork.GetRepository<Subscription>();
            planRepository = unitOfWork.GetRepository<Plan>();
            planHistoryRepository = unitOfWork.GetRepository<PlanHistory>();
        }

        public async Task<Guid> Handle(AddSubscription request, CancellationToken cancellationToken)
        {
            UserOrganisation organisation = request.UserOrganisation;

            Plan plan = await planRepository.SingleAsync(request.PlanId);

            Subscription subscription = Subscription.CreateSubscription(organisation, plan, request.StartDate, request.BillingCycle);
            PlanHistory? planHistory = subscription.SetCurrentPlan(plan);

            subscription.RequiresSetup = true;

            await repository.Add(subscription);

            // A null history means SetCurrentPlan produced no entry; the second save below is
            // skipped as well.
            if (planHistory != null) await planHistoryRepository.Add(planHistory);

            // Saves through the unit of work and yields the new subscription id. The history is
            // made current in a second save, since one save cannot insert both while each refers
            // to the other.
            Result<Guid> result = await Result<Guid>.GetResult.For(unitOfWork, subscription.Id);
            if (planHistory != null)
            {
                subscription.SetActivePlanHistory(planHistory);
                await Result.GetResult.For(unitOfWork);
            }

            return result.Value;
        }
    }
}

public class AddSubscriptionValidation : AbstractValidator<AddSubscription>
{
    public AddSubscriptionValidation()
    {
        RuleFor(x => x.UserOrganisation).NotNull();
        RuleFor(x => x.PlanId).NotEmpty();
        // The bounds use the clock at the moment the validator is built. For a validator built on
        // the 10th, start dates from the 9th at that time up to three months after the 10th pass.
        RuleFor(x => x.StartDate).NotEmpty().GreaterThanOrEqualTo(DateTimeOffset.UtcNow.AddDays(-1)).LessThanOrEqualTo(DateTimeOffset.UtcNow.AddMonths(3));
    }
}
