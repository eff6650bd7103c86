using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Carries the code string, not the UserResetToken entity.
/// </summary>
public class ResetCodeGeneratedEvent : DomainEvent
{
    public ResetCodeGeneratedEvent(User user, string resetCode)
    {
        User = user;
        ResetCode = resetCode;
    }

    public User User { get; }

    public string ResetCode { get; }
}
