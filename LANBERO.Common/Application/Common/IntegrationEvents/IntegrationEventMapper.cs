/*
 * Base for event mappers: Map forwards every event to the subclass's MapDomainEvent. Integration
 * event types are searched only in this class's assembly unless GetAssemblies is overridden.
 */
using System.Reflection;
using LANBERO.Domain.Common;

namespace LANBERO.Application.Common.IntegrationEvents;

public abstract class IntegrationEventMapper : IIntegrationEventMapper
{
    protected IntegrationEventMapper()
    {
    }

    public IntegrationEvent Map<TDomainEvent>(TDomainEvent domainEvent) => MapDomainEvent(domainEvent);

    public virtual Assembly[] GetAssemblies() => new[] { typeof(IntegrationEventMapper).Assembly };

    protected abstract IntegrationEvent MapDomainEvent<TDomainEvent>(TDomainEvent domainEvent);
}
