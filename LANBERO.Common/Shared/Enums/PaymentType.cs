namespace LANBERO.Shared.Enums;

/// <summary>
/// Card is 0, so an unset field reads as Card.
/// </summary>
public enum PaymentType
{
    Card,
    BankTransfer
}
