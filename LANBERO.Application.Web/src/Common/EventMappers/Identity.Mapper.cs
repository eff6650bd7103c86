/*
 * Converts domain events into integration events by matching on the event's runtime type, copying
 * ids and recipient details into each new event, and falling back to an EmptyEvent for any type
 * not matched. GetAssemblies returns this assembly first, followed by whatever the base mapper
 * returns.
 */
using System.Reflection;
using LANBERO.Application.Common.Events;
using LANBERO.Application.Common.IntegrationEvents;
using LANBERO.Application.Web.Common.Events;
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Events;

namespace LANBERO.Application.Web.Common.EventMappers
{
    /// <summary>
    /// Turns domain events into integration events for this application; unknown events become an
    /// EmptyEvent.
    /// </summary>
    public class WebApplicationIntegrationEventMapper : IntegrationEventMapper
    {
        public WebApplicationIntegrationEventMapper() : base()
        {
        }

        /// <summary>
        /// This assembly is listed ahead of those of the base mapper.
        /// </summary>
        public override Assembly[] GetAssemblies()
            => new List<Assembly>()
            {
                Assembly.GetAssembly(typeof(WebApplicationIntegrationEventMapper))
            }.Concat(base.GetAssemblies()).ToArray();

        /// <summary>
        /// For organisation events only the first admin is read. If there are no admins, the email
        /// and activation code fall back to "". The name still becomes " ", because concatenating
        /// null strings in C# yields empty strings rather than null. Names are always first plus
        /// space plus last, so "Ann" and "Lee" give "Ann Lee". A missing last name gives "Ann "
        /// with a trailing space.
        /// </summary>
        protected override IntegrationEvent MapDomainEvent<TDomainEvent>(TDomainEvent domainEvent)
        {
            // Recipient details are copied into the integration event at mapping time, so later
            // handlers send to the values as they were then.
            return domainEvent switch
            {
                OrganisationCreatedEvent @event 
                    => new OrganisationCreatedIntegrationEvent
                       (
                            @event.Organisation.Id,
                            @event.Organisation.Admins.FirstOrDefault()?.Admin.FirstName + " " + @event.Organisation.Admins.FirstOrDefault()?.Admin.LastName,
                            @event.Organisation.Name ?? "", 
                            @event.Organisation.Admins.FirstOrDefault()?.Admin.EmailAddress.Address ?? "",
                            @event.Organisation.Admins.FirstOrDefault()?.Admin.UserAccount?.ActivationCode ?? ""
                       ),
                UserFileImportCreatedEvent @event => new UserImportFileIntegrationEvent(@event.UserFileImport.Id),
                UserCreatedEvent @event => new UserCreatedIntegrationEvent
                (
                    @event.User.Id, 
                    @event.User.FirstName + " " + @event.User.LastName, 
                    @event.User.Organisation.Name ?? "", 
                    @event.User.EmailAddress.Address ?? "",
                    @event.User.UserAccount?.ActivationCode ?? ""
                ),
                ResetCodeGeneratedEvent @event => new ResetCodeGeneratedIntegrationEvent
                (
                    @event.User.Id, 
                    @event.ResetCode,
                    @event.User.FirstName + " " + @event.User.LastName, 
                    @event.User.EmailAddress.Address ?? ""

                ),
                SendOTPEvent @event => new SendOTPIntegrationEvent(@event.UserId),
                SubscriptionCompletedEvent @event => new SubscriptionCompletedIntegrationEvent(
                    @event.UserId,
                    @event.SubscriptionId,
                    @event.InvoiceId),
                _ => new EmptyEvent()
            };
        }
    }
}
