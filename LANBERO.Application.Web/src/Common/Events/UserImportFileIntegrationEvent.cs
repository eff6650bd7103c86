/*
 * Event holding only the id of a user import file, in a public readonly field.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.Common.Events;
public class UserImportFileIntegrationEvent : IntegrationEvent
{
    public readonly Guid UserImportFileId;

    public UserImportFileIntegrationEvent(Guid userImportFileId)
    {
        UserImportFileId = userImportFileId;
    }
}
