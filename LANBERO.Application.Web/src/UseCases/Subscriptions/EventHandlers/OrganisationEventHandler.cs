/*
 * Reacts to a newly created organisation by subscribing it to the default plan. It asks the
 * mediator for that plan and sends AddSubscription with the event's organisation, billing cycle
 * and start date.
 */
using MediatR;
using LANBERO.Application.Web.UseCases.Plans.Fetch;
using LANBERO.Application.Web.UseCases.Subscriptions.Create;
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Events;
using LANBERO.Shared.DTOs.Plans;

namespace LANBERO.Application.Web.UseCases.Subscriptions.EventHandlers;

public class OrganisationEventHandler : DomainEventHandler<OrganisationCreatedEvent>
{
    private readonly IMediator mediator;

    public OrganisationEventHandler(IMediator mediator)
    {
        this.mediator = mediator;
    }

    public override async Task HandleAsync(OrganisationCreatedEvent @event, CancellationToken cancellationToken)
    {
        PlanDTO? defaultPlan = await mediator.Send(new GetDefaultPlan(), cancellationToken);

        // With no default plan the organisation is left without a subscription, and nothing is
        // raised.
        if (defaultPlan == null) return;

        await mediator.Send(new AddSubscription
        {
            UserOrganisation = @event.Organisation,
            BillingCycle = @event.BillingCycle,
            StartDate = @event.StartDate,
            PlanId = defaultPlan.Id
        }, cancellationToken);
    }
}
