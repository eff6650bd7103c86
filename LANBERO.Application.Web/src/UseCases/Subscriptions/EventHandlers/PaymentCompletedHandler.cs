/*
 * On a completed payment, sends UpgradeSubscription with the event's payment through the mediator,
 * so the upgrade itself happens in that request's handler.
 */
using MediatR;
using LANBERO.Application.Web.UseCases.Subscriptions.Modify;
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Events;

namespace LANBERO.Application.Web.UseCases.Subscriptions.EventHandlers;

public class PaymentCompletedHandler : DomainEventHandler<PaymentCompletedEvent>
{
    private readonly IMediator mediator;

    public PaymentCompletedHandler(IMediator mediator)
    {
        this.mediator = mediator;
    }

    public override async Task HandleAsync(PaymentCompletedEvent @event, CancellationToken cancellationToken)
    {
        await mediator.Send(new UpgradeSubscription
        {
            Payment = @event.Payment
        }, cancellationToken);
    }
}
