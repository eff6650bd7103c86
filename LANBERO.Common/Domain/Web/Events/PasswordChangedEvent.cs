using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Carries the User entity, not just its id.
/// </summary>
public class PasswordChangedEvent : DomainEvent
{
    public PasswordChangedEvent(User user)
    {
        User = user;
    }

    public User User { get; }
}
