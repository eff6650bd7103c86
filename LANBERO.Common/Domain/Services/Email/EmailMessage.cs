/*
 * Plain data for one email, with every field defaulting to an empty string; SmtpEmailSender sends
 * HtmlEmail instead of PlainTextEmail whenever HtmlEmail is non-empty.
 */
namespace LANBERO.Domain.Services.Email;

public class EmailMessage
{
    public string PlainTextEmail { get; set; } = string.Empty;
    public string HtmlEmail { get; set; } = string.Empty;
    public string Recipient { get; set; } = string.Empty;
    public string RecipientName { get; set; } = string.Empty;
    public string SenderEmail { get; set; } = string.Empty;
    public string SenderName { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
}
