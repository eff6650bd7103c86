using System.Reflection;
using LANBERO.Domain.Common;

namespace LANBERO.Application.Common;

/// <summary>
/// Turns a domain event into the integration event written to the outbox.
/// </summary>
public interface IIntegrationEventMapper
{
    IntegrationEvent Map<TDomainEvent>(TDomainEvent domainEvent);

    /// <summary>
    /// The assemblies in which the integration event types are found.
    /// </summary>
    Assembly[] GetAssemblies();
}
