/*
 * Carries what a user-created notification needs: user id, full name, organisation name, email and
 * activation code. All are fixed at construction and read through get-only properties, unlike the
 * organisation event's public fields.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.Common.Events;
public class UserCreatedIntegrationEvent : IntegrationEvent
{
    public UserCreatedIntegrationEvent(Guid userId, string fullName, string organisationName, string email, string activationCode)
    {
        UserId = userId;
        FullName = fullName;
        OrganisationName = organisationName;
        Email = email;
        ActivationCode = activationCode;
    }

    public Guid UserId { get; }
    public string FullName { get; }
    public string OrganisationName { get; }
    public string Email { get; }
    public string ActivationCode { get; }
}
