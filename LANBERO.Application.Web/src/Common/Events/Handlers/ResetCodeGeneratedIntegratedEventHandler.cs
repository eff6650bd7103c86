/*
 * Sends a password-reset email for a reset-code integration event and, once the send succeeds,
 * marks the matching outbox record as processed. The event's Id is first looked up in the
 * IntegrationOutBox repository, and with no record the handler returns before any mail is built.
 * The message is assembled in steps on IEmailSender: a text section, then a button linking to the
 * reset page with the code, then GetEmailBody wraps both into the message.
 */
using LANBERO.Application.Common;
using LANBERO.Application.Web.Common.Events;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Services;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.Common.Events.Handlers
{
    public class ResetCodeGeneratedIntegratedEventHandler : IIntegrationEventHandler<ResetCodeGeneratedIntegrationEvent>
    {
        private readonly IEmailSender emailSender;
        private readonly IUnitOfWork unitOfWork;

        public ResetCodeGeneratedIntegratedEventHandler(IEmailSender emailSender, IUnitOfWork unitOfWork)
        {
            this.emailSender = emailSender;
            this.unitOfWork = unitOfWork;
        }

        public async Task HandleAsync(ResetCodeGeneratedIntegrationEvent @event)
        {
            Console.WriteLine("Sending Reset code for " + @event.EmailAddress);
            // The event Id is used as the outbox record key, which ties this delivery to the
            // stored event.
            var outBox = await unitOfWork.GetRepository<IntegrationOutBox>().SingleAsync(@event.Id);

            if (outBox == null)
            {
                Console.WriteLine("Cannot find integration event");
                return;
            }

            var emailBody = emailSender.GenerateSection
            (
                new string[] 
                { 
                    "A password reset request was made, click on the button below to change your password."
                    , "If you did not request a password reset, please contact support immediately." 
                }
            );

            // The link is the sender's base link followed by /reset-password/ and the code, so
            // code abc123 gives {base}/reset-password/abc123.
            var buttonBody = emailSender.GenerateButton("Reset Password", emailSender.GetBaseLink + "/reset-password/" + @event.ResetCode);

            var email = new Domain.Services.Email.EmailMessage()
            {
                PlainTextEmail = "Password reset request",
                Recipient = @event.EmailAddress ,
                RecipientName = @event.FullName ?? "",
                SenderEmail = "info@portal-mail.example",
                SenderName = "Portal Support",
                Subject = "Password Reset"
            };


            email = emailSender.GetEmailBody
            (
                email,
                @event.FullName,
                "Password reset token request",
                "Password reset request",
                true,

                emailBody,
                buttonBody
            );

            // When Send returns false, the outbox record keeps its earlier Completed flag and
            // status, and nothing is saved.
            if (await emailSender.Send(email))
            {
                outBox.Completed = true;
                outBox.EventStatus = EventStatus.PROCESSED;
                unitOfWork.GetRepository<IntegrationOutBox>().Update(outBox);
                await unitOfWork.SaveChangesAsync();
            }
        }
    }
}
