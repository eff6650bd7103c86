using LANBERO.Domain.Services.Email;

namespace LANBERO.Domain.Services;

/// <summary>
/// Builds the HTML of an email from sections and buttons, and sends it.
/// </summary>
public interface IEmailSender
{
    /// <summary>
    /// The address that links in emails start with.
    /// </summary>
    string GetBaseLink { get; }

    /// <summary>
    /// One paragraph a line.
    /// </summary>
    string GenerateSection(string[] lines);

    string GenerateButton(string text, string link);

    /// <summary>
    /// A copy of the message whose HTML body has the title, the subtitle, a greeting of name when
    /// greet is set, and the sections in order.
    /// </summary>
    EmailMessage GetEmailBody(EmailMessage message, string name, string title, string subtitle, bool greet, params string[] sections);

    /// <summary>
    /// True once the message is handed over for delivery; a failed delivery throws.
    /// </summary>
    Task<bool> Send(EmailMessage message, bool highPriority = false);
}
