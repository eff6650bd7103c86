using LANBERO.Domain.Common;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Entities;

/// <summary>
/// An integration event waiting to be handled; its Id is the id of the event it carries.
/// </summary>
public class IntegrationOutBox : IntegrationEntity
{
    private IntegrationOutBox()
    {
    }

    public IntegrationOutBox(Guid id, string eventName, string data)
    {
        Id = id;
        EventName = eventName;
        Data = data;
        EventStatus = EventStatus.PENDING;
        LastModifiedOn = CreatedOn;
    }

    public string EventName { get; private set; } = string.Empty;

    public string Data { get; private set; } = string.Empty;

    public bool Completed { get; set; }

    public EventStatus EventStatus { get; set; }

    public int Attempts { get; set; }

    public DateTimeOffset? LastAttemptOn { get; set; }

    public DateTimeOffset LastModifiedOn { get; set; }

    public int Version { get; set; }
}
