/*
 * Emails a user their account OTP when a SendOTP integration event arrives. The user is loaded by
 * the event's UserId with UserAccount included. The OTP code is shown as the label of a button
 * with an empty link. The message's own subject and plain text are passed back into GetEmailBody.
 * Nothing is written back, and the result of Send is ignored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.Common.Events;
using LANBERO.Domain.Common;
using LANBERO.Domain.Entities;
using LANBERO.Domain.Services;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.Common.Events.Handlers
{
    public class SendOTPIntegrationEventHandler : IIntegrationEventHandler<SendOTPIntegrationEvent>
    {
        private readonly IEmailSender emailSender;
        private readonly IUnitOfWork unitOfWork;

        public SendOTPIntegrationEventHandler(IEmailSender emailSender, IUnitOfWork unitOfWork)
        {
            this.emailSender = emailSender;
            this.unitOfWork = unitOfWork;
        }

        public async Task HandleAsync(SendOTPIntegrationEvent @event)
        {
            var otpSection = emailSender.GenerateSection
            (
                new string[] { "Your account OTP please use to complete your subscription." }
            );

            // Includes UserAccount so that OTPCode can be read from it below.
            var user = await unitOfWork.GetRepository<User>()
                .FirstAsync(new GenericSpecification<User>(x => x.Id == @event.UserId)
                    .AddIncludes("UserAccount"));

            // A missing user or account gives an empty button label and an empty Recipient instead
            // of an exception, while RecipientName then becomes a single space.
            var otpButton = emailSender.GenerateButton(user?.UserAccount?.OTPCode ?? "", string.Empty);

            var email = new Domain.Services.Email.EmailMessage
            {
                PlainTextEmail = "Account OTP",
                Recipient = user?.EmailAddress.Address ?? "",
                RecipientName = user?.FirstName + " " + user?.LastName,
                SenderEmail = "info@portal-mail.example",
                SenderName = "Portal Support",
                Subject = "Account OTP",
            };

            email = emailSender.GetEmailBody
            (
                email,
                email.RecipientName,
                email.Subject,
                email.PlainTextEmail,
                true,
                otpSection,
                otpButton
            );

            await emailSender.Send(email);
        }
    }
}
