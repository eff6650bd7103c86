/*
 * Renders email HTML and sends messages with System.Net.Mail. GenerateSection and GenerateButton
 * build encoded fragments, and GetEmailBody wraps them in a page. Send turns the message into a
 * MailMessage for an SmtpClient, which EmailSettings points at a server or a folder.
 */
using System.Net;
using System.Net.Mail;
using LANBERO.Domain.Services;
using LANBERO.Domain.Services.Email;

namespace LANBERO.Application.Web.Common.Services;

/// <summary>
/// Where links in emails point and how mail leaves: through the SMTP server at Host and Port, or,
/// with a pickup directory, as one .eml file a message in that folder.
/// </summary>
public class EmailSettings
{
    public string BaseLink { get; set; } = string.Empty;
    public string Host { get; set; } = "localhost";
    public int Port { get; set; } = 25;
    public string? PickupDirectory { get; set; }
}

public class SmtpEmailSender(EmailSettings settings) : IEmailSender
{
    public string GetBaseLink => settings.BaseLink;

    /// <summary>
    /// Each line is encoded on its own, so ["a&lt;b", "c"] gives
    /// &lt;div&gt;&lt;p&gt;a&amp;lt;b&lt;/p&gt;&lt;p&gt;c&lt;/p&gt;&lt;/div&gt;, and an empty array
    /// gives an empty div.
    /// </summary>
    public string GenerateSection(string[] lines) =>
        "<div>" + string.Concat(lines.Select(line => $"<p>{WebUtility.HtmlEncode(line)}</p>")) + "</div>";

    public string GenerateButton(string text, string link) =>
        $"<p><a href=\"{WebUtility.HtmlEncode(link)}\">{WebUtility.HtmlEncode(text)}</a></p>";

    /// <summary>
    /// Sections go in as given, without encoding, so they should already be fragments like those
    /// from GenerateSection or GenerateButton; the other fields are copied unchanged.
    /// </summary>
    public EmailMessage GetEmailBody(EmailMessage message, string name, string title, string subtitle, bool greet, params string[] sections) =>
        new()
        {
            PlainTextEmail = message.PlainTextEmail,
            Recipient = message.Recipient,
            RecipientName = message.RecipientName,
            SenderEmail = message.SenderEmail,
            SenderName = message.SenderName,
            Subject = message.Subject,
            HtmlEmail = $"<html><body><h1>{WebUtility.HtmlEncode(title)}</h1><h2>{WebUtility.HtmlEncode(subtitle)}</h2>"
                + (greet ? $"<p>Hello {WebUtility.HtmlEncode(name)},</p>" : string.Empty)
                + string.Concat(sections) + "</body></html>"
        };

    public async Task<bool> Send(EmailMessage message, bool highPriority = false)
    {
        // A non-empty HtmlEmail wins, and PlainTextEmail is then not sent at all, not even as an
        // alternative view.
        var html = !string.IsNullOrEmpty(message.HtmlEmail);
        using var mail = new MailMessage
        {
            From = new MailAddress(message.SenderEmail, message.SenderName),
            Subject = message.Subject,
            Body = html ? message.HtmlEmail : message.PlainTextEmail,
            IsBodyHtml = html,
            Priority = highPriority ? MailPriority.High : MailPriority.Normal
        };
        mail.To.Add(new MailAddress(message.Recipient, message.RecipientName));

        // A blank pickup directory selects delivery to Host and Port; a relative folder is
        // resolved against the process's current directory.
        using var client = string.IsNullOrEmpty(settings.PickupDirectory)
            ? new SmtpClient(settings.Host, settings.Port)
            : new SmtpClient
            {
                DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
                PickupDirectoryLocation = Path.GetFullPath(settings.PickupDirectory)
            };
        // Any delivery failure surfaces as an exception, so true is the only value returned.
        await client.SendMailAsync(mail);
        return true;
    }
}
