using LANBERO.Domain.Common;

namespace LANBERO.Application.Common.Events;

/// <summary>
/// What a domain event with no integration counterpart maps to; it is not written to the outbox.
/// </summary>
public class EmptyEvent : IntegrationEvent
{
}
