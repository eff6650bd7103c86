/*
 * Carries the organisation id and plan id for creating a subscription.
 */
using LANBERO.Domain.Web.Entities;

namespace LANBERO.Application.Web.UseCases.Subscriptions.DTO;

public class SubscriptionCreateDTO
{
    public Guid UserOrganisation { get; set; }

    public Guid PlanId { get; set; }
}
