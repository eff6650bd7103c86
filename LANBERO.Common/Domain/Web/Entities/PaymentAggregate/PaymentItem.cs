/*
 * A named payment option of one PaymentType that holds its key/value setting rows; outside the
 * class, Create is the public way to build one, since the constructor and setters are private.
 */
using LANBERO.Domain.Common;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities.PaymentAggregate;

/// <summary>
/// A payment option with its key/value settings.
/// </summary>
public class PaymentItem : IntegrationEntity
{
    private PaymentItem()
    {
    }

    public string Name { get; private set; } = string.Empty;

    public PaymentType PaymentType { get; private set; }

    public List<PaymentItemConfig> Config { get; private set; } = new();

    public static PaymentItem Create(string name, PaymentType paymentType, IEnumerable<PaymentItemConfig>? config)
    {
        var item = new PaymentItem { Name = name, PaymentType = paymentType };
        // A null config leaves the item with an empty Config list instead of failing.
        if (config is not null)
        {
            item.Config.AddRange(config);
        }

        return item;
    }
}
