using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Events;

/// <summary>
/// Ids only, so handlers must load the user, subscription and invoice themselves.
/// </summary>
public class SubscriptionCompletedEvent : DomainEvent
{
    public SubscriptionCompletedEvent(Guid userId, Guid subscriptionId, Guid invoiceId)
    {
        UserId = userId;
        SubscriptionId = subscriptionId;
        InvoiceId = invoiceId;
    }

    public Guid UserId { get; }

    public Guid SubscriptionId { get; }

    public Guid InvoiceId { get; }
}
