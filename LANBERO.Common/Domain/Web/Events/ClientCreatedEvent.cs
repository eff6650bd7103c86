/*
 * Domain event that carries one organisation, set once at construction.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.Domain.Web.Events;

public class ClientCreatedEvent : DomainEvent
{
    public ClientCreatedEvent(UserOrganisation organisation)
    {
        Organisation = organisation;
    }

    public UserOrganisation Organisation { get; }
}
