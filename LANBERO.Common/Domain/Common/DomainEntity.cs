using System.ComponentModel.DataAnnotations.Schema;
using MediatR;

namespace LANBERO.Domain.Common;

/// <summary>
/// A domain event is a MediatR notification, published when the entity raising it is saved.
/// </summary>
public abstract class DomainEvent : INotification
{
}

/// <summary>
/// An entity that raises domain events; the context publishes and clears them on save.
/// </summary>
public abstract class DomainEntity : IntegrationEntity
{
    private readonly List<DomainEvent> domainEvents = new();

    [NotMapped]
    public IReadOnlyCollection<DomainEvent> DomainEvents => domainEvents.AsReadOnly();

    public void AddDomainEvent(DomainEvent domainEvent) => domainEvents.Add(domainEvent);

    public void ClearDomainEvents() => domainEvents.Clear();
}
