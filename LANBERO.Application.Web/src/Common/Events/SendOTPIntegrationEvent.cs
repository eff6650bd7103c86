/*
 * Event carrying only the user id, set once in the constructor, for the send-OTP notification.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.Common.Events;
#pragma warning disable S2365 // Properties should not make collection or array copies
public class SendOTPIntegrationEvent : IntegrationEvent
{
    public SendOTPIntegrationEvent(Guid userId)
    {
        UserId = userId;
    }

    public Guid UserId { get; }
}
