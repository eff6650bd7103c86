namespace LANBERO.Domain.ValueObjects;

/// <summary>
/// An amount in a currency of at most three characters; stored as an owned type.
/// </summary>
public class Money
{
    private Money()
    {
    }

    private Money(decimal amount, string currency)
    {
        Amount = amount;
        Currency = currency;
    }

    public decimal Amount { get; private set; }

    public string Currency { get; private set; } = string.Empty;

    public static Result<Money> Create(decimal amount, string currency)
    {
        if (amount < 0)
        {
            return Result<Money>.Failure("The amount cannot be negative.");
        }

        if (string.IsNullOrWhiteSpace(currency) || currency.Length > 3)
        {
            return Result<Money>.Failure("The currency must be a code of at most three characters.");
        }

        return Result<Money>.Success(new Money(amount, currency));
    }

    /// <summary>
    /// A separate instance with the same values; an owned instance cannot be shared by two owners.
    /// </summary>
    internal Money Copy() => new(Amount, Currency);
}
