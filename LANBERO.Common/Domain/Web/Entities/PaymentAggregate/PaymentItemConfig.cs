/*
 * One key/value setting row of a payment item; the value may be null, and the key starts as an
 * empty string.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities.PaymentAggregate;

public class PaymentItemConfig : IntegrationEntity
{
    private PaymentItemConfig()
    {
    }

    public PaymentItemConfig(string key, string? value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; private set; } = string.Empty;

    public string? Value { get; private set; }
}
