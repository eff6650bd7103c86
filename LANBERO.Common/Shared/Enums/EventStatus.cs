namespace LANBERO.Shared.Enums;

/// <summary>
/// PENDING is 0, the default; a handled outbox row reads PROCESSED.
/// </summary>
public enum EventStatus
{
    PENDING,
    PROCESSED
}
