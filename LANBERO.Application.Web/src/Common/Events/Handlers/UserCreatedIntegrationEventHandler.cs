/*
 * Sends the account activation email for a newly created user using only the event's data, without
 * touching storage. The first line of the body names the organisation when one is given. A button
 * links to the activation page and carries the event's code. GetEmailBody wraps both into the
 * message before it is sent.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Services;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.Common.Events.Handlers
{
    public class UserCreatedIntegrationEventHandler : IIntegrationEventHandler<UserCreatedIntegrationEvent>
    {
        private readonly IEmailSender emailSender;

        public UserCreatedIntegrationEventHandler(IEmailSender emailSender)
        {
            this.emailSender = emailSender;
        }

        public async Task HandleAsync(UserCreatedIntegrationEvent @event)
        {
            // A blank or whitespace OrganisationName drops the clause, giving "A new account has
            // been created for you ,". Otherwise the line reads "for you  by Org," with two
            // spaces, because both parts supply one.
            var emailBody = emailSender.GenerateSection
            (
                new string[] 
                { 
                    "A new account has been created for you " + $"{(string.IsNullOrWhiteSpace(@event.OrganisationName) ? string.Empty : " by " + @event.OrganisationName)},", 
                    "please click on the button below to complete the setup of your profile." 
                }
            );

            // The link is the base link followed by /activate-account/ and the code, so code xyz
            // gives {base}/activate-account/xyz.
            var buttonBody = emailSender.GenerateButton("Activate Account", emailSender.GetBaseLink + "/activate-account/" + @event.ActivationCode);
            var email = new Domain.Services.Email.EmailMessage
            {
                PlainTextEmail = "Account activation required",
                Recipient = @event.Email,
                RecipientName = @event.FullName,
                SenderEmail = "info@portal-mail.example",
                SenderName = "Portal Support",
                Subject = "Welcome, Your account activation link.",
            };

            email = emailSender.GetEmailBody
            (
                email, 
                @event.FullName,
                "Activate Account",
                "A new account has been created",
                true,
                emailBody,
                buttonBody
            );

            await emailSender.Send(email);
        }
    }
}
