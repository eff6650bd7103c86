/*
 * Creates or changes an organisation's subscription to a chosen plan and billing cycle, all inside
 * one transaction. The handler loads the organisation and the plan, then the organisation's
 * subscription together with its Plan and CurrentPlanHistory. A missing subscription is created,
 * added and marked RequiresSetup, then given plan history. An existing one gets new plan history
 * only when the plan or the cycle differs. Every path commits and returns the subscription id, and
 * any exception rolls back and is rethrown.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.UseCases.Users.Signup;

public class SelectPlanCommand : IRequest<Guid>
{
    public Guid PlanId { get; set; }
    public Guid OrgId { get; set; }
    public BillingCycle Cycle { get; set; }
    public class SelectPlanHandler : RequestHandler<SelectPlanCommand, Subscription, Guid>
    {
        public SelectPlanHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        protected override async Task<Guid> HandleRequest(SelectPlanCommand request, CancellationToken cancellationToken)
        {
            using var transaction = unitOfWork.BeginTransaction();
            try
            {
                // A missing organisation or plan raises a plain Exception, which the catch block
                // turns into a rollback before rethrowing.
                var organisation = await unitOfWork.GetRepository<UserOrganisation>().SingleAsync(request.OrgId) ?? throw new Exception("No subscription found");

                var plan = await unitOfWork.GetRepository<Plan>().SingleAsync(request.PlanId) ?? throw new Exception("Unknown plan");

                var spec = new GenericSpecification<Subscription>(x=>x.Organisation.Id == request.OrgId);
                // Both navigations are loaded because the branches below read subscription.Plan.Id
                // and UpdatePlanHistoryAsync reads and changes CurrentPlanHistory.
                spec.AddIncludes(["Plan", "CurrentPlanHistory"]);

                var subscription = await repository.SingleAsync(spec);

                if (subscription == null)
                {
                    subscription = Subscription.CreateSubscription(organisation, plan, DateTimeOffset.UtcNow, request.Cycle);

                    // The flag is set before UpdatePlanHistoryAsync runs. If the new subscription
                    // already has a CurrentPlanHistory, the history is then rewritten in place
                    // instead of being ended and replaced by a second record.
                    subscription.RequiresSetup = true;
                    await repository.Add(subscription);
                    await Result.GetResult.For(unitOfWork, subscription.Id);
                    await UpdatePlanHistoryAsync(subscription, request.Cycle);
                    await Result.GetResult.For(unitOfWork);
                }
                else
                {
                    // A plan change takes precedence. In this branch the new history also takes
                    // the requested cycle, whether or not the cycle changed.
                    if (plan.Id != subscription.Plan.Id)
                    {
                        subscription.SetCurrentPlan(plan);
                        await UpdatePlanHistoryAsync(subscription, request.Cycle);
                        repository.Update(subscription);
                        await Result.GetResult.For(unitOfWork);
                    }
                    else if (request.Cycle != subscription.BillingCycle)
                    {
                        await UpdatePlanHistoryAsync(subscription, request.Cycle);
                        repository.Update(subscription);
                        await Result.GetResult.For(unitOfWork);
                    }

                }
                // This point is also reached when both the plan and the cycle match the stored
                // ones. In that case nothing is written, and the existing id is returned.
                await transaction.CommitAsync(cancellationToken);
                return subscription.Id;

            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Has two modes. While RequiresSetup is true and a current history exists, that record is
        /// rewritten to the subscription's plan and cycle and repriced. Otherwise any current
        /// history is ended and saved, and a new history starting now is created and set as active.
        /// Its renewal day is the subscription's start day, so a start on the 31st gives renewal
        /// day 31.
        /// </summary>
        private async Task UpdatePlanHistoryAsync(Subscription subscription, BillingCycle billingCycle)
        {
            if(subscription.CurrentPlanHistory != null && subscription.RequiresSetup)
            {
                subscription.CurrentPlanHistory.Plan = subscription.Plan;
                subscription.CurrentPlanHistory.SetBillingCycle(billingCycle);
                subscription.SetBillingCycle(billingCycle);
                // Monthly picks MonthlyPrice, and any other BillingCycle value picks YearlyPrice.
                subscription.CurrentPlanHistory.SetMoney(billingCycle == BillingCycle.Monthly ? subscription.Plan.MonthlyPrice : subscription.Plan.YearlyPrice);
                unitOfWork.GetRepository<PlanHistory>().Update(subscription.CurrentPlanHistory);
                return;
            }

            if(subscription.CurrentPlanHistory != null)
            {
                subscription.CurrentPlanHistory.EndPlan();
                unitOfWork.GetRepository<PlanHistory>().Update(subscription.CurrentPlanHistory);
            }

            // The constructor is given MonthlyPrice. SetMoney below replaces it with YearlyPrice
            // when the cycle is not Monthly.
            var planHistory = new PlanHistory(DateTimeOffset.UtcNow, subscription, subscription.Plan, subscription.Plan.MonthlyPrice, billingCycle);

            planHistory.SetRenewalDay(subscription.StartDate.Day);
            planHistory.SetMoney(billingCycle == BillingCycle.Monthly ? subscription.Plan.MonthlyPrice : subscription.Plan.YearlyPrice);

            subscription.SetActivePlanHistory(planHistory);
            await unitOfWork.GetRepository<PlanHistory>().Add(planHistory);

        }
    }
}
