using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Domain event carrying the created User entity as it was passed in.
/// </summary>
public class UserCreatedEvent : DomainEvent
{
    public UserCreatedEvent(User user)
    {
        User = user;
    }

    public User User { get; }
}
