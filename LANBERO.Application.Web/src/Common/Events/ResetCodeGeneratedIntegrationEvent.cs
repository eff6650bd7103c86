/*
 * Carries a generated reset code with the user's id, full name and email address. All four values
 * are fixed at construction and read through get-only properties.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.Common.Events;
public class ResetCodeGeneratedIntegrationEvent : IntegrationEvent
{
    public ResetCodeGeneratedIntegrationEvent(Guid userId, string resetCode, string fullName, string emailAddress)
    {
        UserId = userId;
        ResetCode = resetCode;
        FullName = fullName;
        EmailAddress = emailAddress;
    }

    public Guid UserId { get; }
    public string ResetCode { get; }
    public string FullName { get; }
    public string EmailAddress { get; }
}
