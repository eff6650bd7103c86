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

        protected override IntegrationEvent MapDomainEvent<TDomainEvent>(TDomainEvent domainEvent)
        {
            // Recipient details are copied into the integration event at mapping time, so later
            // handlers send to the values as they were then.
            return domainEvent switch
            {
                OrganisationCreatedEvent vd 
                    => new OrganisationCreatedIntegrationEvent
                       (
                            vd.Organisation.Id,
                            vd.Organisation.Admins.FirstOrDefault()?.Admin.FirstName + " " + vd.Organisation.Admins.FirstOrDefault()?.Admin.LastName,
                            vd.Organisation.Name ?? "", 
                            vd.Organisation.Admins.FirstOrDefault()?.Admin.EmailAddress.Address ?? "",
                            vd.Organisation.Admins.FirstOrDefault()?.Admin.UserAccount?.ActivationCode ?? ""
                       ),
                UserFileImportCreatedEvent vd => new UserImportFileIntegrationEvent(vd.UserFileImport.Id),
                UserCreatedEvent vd => new UserCreatedIntegrationEvent
                (
                    vd.User.Id, 
                    vd.User.FirstName + " " + vd.User.LastName, 
                    vd.User.Organisation.Name ?? "", 
                    vd.User.EmailAddress.Address ?? "",
                    vd.User.UserAccount?.ActivationCode ?? ""
                ),
                ResetCodeGeneratedEvent vd => new ResetCodeGeneratedIntegrationEvent
                (
                    vd.User.Id, 
                    vd.ResetCode,
                    vd.User.FirstName + " " + vd.User.LastName, 
                    vd.User.EmailAddress.Address ?? ""

                ),
                SendOTPEvent vd => new SendOTPIntegrationEvent(vd.UserId),
                SubscriptionCompletedEvent vd => new SubscriptionCompletedIntegrationEvent(
                    vd.UserId,
                    vd.SubscriptionId,
                    vd.InvoiceId),
                _ => new EmptyEvent()
            };
        }
    }
}
