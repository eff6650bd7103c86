using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Domain event carrying the UserImportFile entity, exposed as UserFileImport.
/// </summary>
public class UserFileImportCreatedEvent : DomainEvent
{
    public UserFileImportCreatedEvent(UserImportFile userFileImport)
    {
        UserFileImport = userFileImport;
    }

    public UserImportFile UserFileImport { get; }
}
