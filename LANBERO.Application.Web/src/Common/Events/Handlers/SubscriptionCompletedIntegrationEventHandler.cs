/*
 * Sends a confirmation email once an account subscription completes. The user named by the event's
 * UserId is loaded with UserAccount included, and the user's address and full name fill the
 * message. A single text section, with no button, is passed to GetEmailBody along with the
 * message's own subject and plain text. The Send result is not checked, and no state is stored.
 */
using LANBERO.Application.Common;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Common;
using LANBERO.Domain.Services;
using LANBERO.Shared;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.Common.Events.Handlers
{
    public class SubscriptionCompletedIntegrationEventHandler : IIntegrationEventHandler<SubscriptionCompletedIntegrationEvent>
    {
        private readonly IEmailSender emailSender;
        private readonly IUnitOfWork unitOfWork;

        public SubscriptionCompletedIntegrationEventHandler(IEmailSender emailSender, IUnitOfWork unitOfWork)
        {
            this.emailSender = emailSender;
            this.unitOfWork = unitOfWork;
        }

        public async Task HandleAsync(SubscriptionCompletedIntegrationEvent @event)
        {
            var section = emailSender.GenerateSection
            (
                new string[] { "Your account creation has completed successfully, you can login to start using the portal" }
            );

            // The user must exist, because its email address and names are read below without null
            // checks.
            var user = await unitOfWork.GetRepository<LANBERO.Domain.Web.Entities.UserAggregate.User>()
                .FirstAsync(new LANBERO.Application.Common.Specifications.GenericSpecification<LANBERO.Domain.Web.Entities.UserAggregate.User>(x => x.Id == @event.UserId)
                    .AddIncludes("UserAccount"));

            // RecipientName joins the first and last name with one space, so "First" and "Last"
            // give "First Last".
            var email = new Domain.Services.Email.EmailMessage
            {
                PlainTextEmail = "Your account creation has completed successfully, you can login to start using the portal",
                Recipient = user.EmailAddress.Address,
                RecipientName = user.FirstName + " " + user.LastName,
                SenderEmail = "info@portal-mail.example",
                SenderName = "Portal Support",
                Subject = "Subscription Completed",
            };

            email = emailSender.GetEmailBody
            (
                email,
                email.RecipientName,
                email.Subject,
                email.PlainTextEmail,
                true,
                section
            );

            await emailSender.Send(email);
        }
    }
}
