using MediatR;

namespace LANBERO.Domain.Common;

/// <summary>
/// A MediatR notification handler that forwards each published domain event to HandleAsync.
/// </summary>
public abstract class DomainEventHandler<TEvent> : INotificationHandler<TEvent> where TEvent : INotification
{
    public abstract Task HandleAsync(TEvent @event, CancellationToken cancellationToken);

    public Task Handle(TEvent notification, CancellationToken cancellationToken) =>
        HandleAsync(notification, cancellationToken);
}
