/*
 * Domain event that carries a created organisation with a start date and billing cycle, the same
 * kinds of values Subscription.CreateSubscription takes to begin a subscription.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Events;

public class OrganisationCreatedEvent : DomainEvent
{
    public OrganisationCreatedEvent(UserOrganisation organisation, DateTimeOffset startDate, BillingCycle billingCycle)
    {
        Organisation = organisation;
        StartDate = startDate;
        BillingCycle = billingCycle;
    }

    public UserOrganisation Organisation { get; }

    public DateTimeOffset StartDate { get; }

    public BillingCycle BillingCycle { get; }
}
