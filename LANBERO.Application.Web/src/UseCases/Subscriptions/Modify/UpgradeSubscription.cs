/*
 * Moves a subscription onto the plan named in a payment. It finds the subscription's latest plan
 * history and asks the subscription for the history of the new plan. When the two differ, it ends
 * the old history and adds the new one as active, then updates the subscription through the unit
 * of work.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Subscriptions.Specification;
using LANBERO.Domain.Guards;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Modify
{
    public class UpgradeSubscription : IRequest<Guid>
    {
        public required Payment Payment { get; set; }
        public class UpgradeSubscriptionHandler : IRequestHandler<UpgradeSubscription, Guid>
        {

            private readonly IUnitOfWork unitOfWork;
            private readonly IRepository<Subscription> repository;
            private readonly IRepository<PlanHistory> planHistoryRepository;

            public UpgradeSubscriptionHandler(IUnitOfWork unitOfWork)
            {
                this.unitOfWork = unitOfWork;
                repository = unitOfWork.GetRepository<Subscription>(false);
                planHistoryRepository = unitOfWork.GetRepository<PlanHistory>(false);
            }

            public async Task<Guid> Handle(UpgradeSubscription request, CancellationToken cancellationToken)
            {
                var subscription = request.Payment.Subscription;
                // The specification orders by StartDate descending, so FirstAsync yields the most
                // recently started history; the guard throws if the subscription has none.
                var currentPlanHistory = await planHistoryRepository.FirstAsync(new GetCurrentPlanHistorySpecification(subscription.Id));
                Guard.Against.Null(currentPlanHistory);
                var newPlanHistory = subscription.SetCurrentPlan(request.Payment.Plan);
                Guard.Against.Null(newPlanHistory);
                // When SetCurrentPlan returns a history equal to the current one, no plan history
                // changes and only the subscription update below runs.
                if (!currentPlanHistory.Equals(newPlanHistory))
                {
                    currentPlanHistory?.EndPlan();
                    if(currentPlanHistory != null)
                    {
                        planHistoryRepository.Update(currentPlanHistory);
                    }
                    if(newPlanHistory != null)
                    {
                        await planHistoryRepository.Add(newPlanHistory);
                        subscription.SetActivePlanHistory(newPlanHistory);
                    }   
                }
                repository.Update(subscription);
                // The unit of work and the subscription id go to Result.GetResult.For, and that
                // result's Value, the id, is returned.
                return (await Result<Guid>.GetResult.For(unitOfWork, subscription.Id)).Value;
            }
        }
    }
}
