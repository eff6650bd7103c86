namespace LANBERO.Domain.Common;

/// <summary>
/// An event sent through the outbox; its Id is the id of the outbox row that carries it.
/// </summary>
public abstract class IntegrationEvent
{
    public Guid Id { get; init; } = Guid.NewGuid();
}

public interface IIntegrationEventHandler<TEvent> where TEvent : IntegrationEvent
{
    Task HandleAsync(TEvent @event);
}
