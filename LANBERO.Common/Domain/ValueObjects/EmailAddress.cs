using System.Net.Mail;

namespace LANBERO.Domain.ValueObjects;

/// <summary>
/// A valid e-mail address, kept exactly as given; stored as an owned type.
/// </summary>
public class EmailAddress
{
    private EmailAddress()
    {
    }

    private EmailAddress(string address)
    {
        Address = address;
    }

    public string Address { get; private set; } = string.Empty;

    public static Result<EmailAddress> Create(string address)
    {
        if (string.IsNullOrWhiteSpace(address)
            || !MailAddress.TryCreate(address, out var parsed)
            || parsed.Address != address)
        {
            return Result<EmailAddress>.Failure("The e-mail address is not valid.");
        }

        return Result<EmailAddress>.Success(new EmailAddress(address));
    }
}
