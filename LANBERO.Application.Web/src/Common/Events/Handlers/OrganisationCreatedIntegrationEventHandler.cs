/*
 * Turns an organisation-created event into an activation email. It asks the email sender for a
 * text section and for an activation button whose link joins the sender's base link with the
 * event's activation code. It then fills an EmailMessage with the event's address and name, lets
 * GetEmailBody wrap the section and button into the body, and sends the result.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Services;
using LANBERO.Domain.Services.Email;

namespace LANBERO.Application.Web.Common.Events.Handlers;
public class OrganisationCreatedIntegrationEventHandler : IIntegrationEventHandler<OrganisationCreatedIntegrationEvent>
{
    private readonly IEmailSender emailSender;

    public OrganisationCreatedIntegrationEventHandler(IEmailSender emailSender)
    {
        this.emailSender = emailSender;
    }
    public async Task HandleAsync(OrganisationCreatedIntegrationEvent @event)
    {
        string section = emailSender.GenerateSection(new string[]
        {
            "A new account has been created,",
            "please click on the button below to complete the setup of your profile."
            });

        string button = emailSender.GenerateButton("Activate Account", $"{emailSender.GetBaseLink}/activate-account/{@event.ActivationCode}");

        var email = new EmailMessage
        {
            PlainTextEmail = "Account activation required",
            Recipient = @event.EmailAddress,
            RecipientName = @event.FullName,
            SenderEmail = "info@company.example",
            SenderName = "Sample Company",
            Subject = "Account Created"
        };
        // GetEmailBody returns the message, so its result must replace email before Send is
        // called.
        email = emailSender.GetEmailBody(email, @event.FullName, "Activate Account", "A new account has been created", true, new string[] { section, button });

        await emailSender.Send(email, true);
    }
}
