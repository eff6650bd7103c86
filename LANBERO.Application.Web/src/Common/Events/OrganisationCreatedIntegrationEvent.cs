/*
 * Carries what an organisation-created notification needs: the organisation id and name, plus the
 * contact's full name, email address and activation code. All are set once in the constructor and
 * held in public readonly fields.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.Common.Events;
public class OrganisationCreatedIntegrationEvent : IntegrationEvent
{
    public readonly Guid OrganisationId;
    public readonly string FullName;
    public readonly string OrganisationName;
    public readonly string EmailAddress;
    public readonly string ActivationCode;

    public OrganisationCreatedIntegrationEvent(Guid organisationId, string fullName, string organisationName, string emailAddress, string activationCode)
    {
        OrganisationId = organisationId;
        FullName = fullName;
        OrganisationName = organisationName;
        EmailAddress = emailAddress;
        ActivationCode = activationCode;
    }
}
