using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Carries only the user's id, unlike the events that carry a User.
/// </summary>
public class SendOTPEvent : DomainEvent
{
    public SendOTPEvent(Guid userId)
    {
        UserId = userId;
    }

    public Guid UserId { get; }
}
