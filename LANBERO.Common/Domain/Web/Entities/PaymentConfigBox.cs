/*
 * A stored block of payment data under a payment name, with the time it was last modified and a
 * version number.
 */
using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities;

public class PaymentConfigBox : IntegrationEntity
{
    private PaymentConfigBox()
    {
    }

    public string PaymentName { get; private set; } = string.Empty;

    public string Data { get; private set; } = string.Empty;

    public DateTimeOffset LastModifiedOn { get; private set; }

    public int Version { get; private set; }
}
