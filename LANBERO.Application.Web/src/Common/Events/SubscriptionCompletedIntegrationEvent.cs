/*
 * Records which user, subscription and invoice a completed subscription concerns, as three Guids
 * fixed at construction and read through get-only properties.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.Common.Events;
public class SubscriptionCompletedIntegrationEvent : IntegrationEvent
{
    public SubscriptionCompletedIntegrationEvent(Guid userId, Guid subscriptionId, Guid invoiceId)
    {
        UserId = userId;
        SubscriptionId = subscriptionId;
        InvoiceId = invoiceId;
    }

    public Guid UserId { get; }
    public Guid SubscriptionId { get; }
    public Guid InvoiceId { get; }
}
