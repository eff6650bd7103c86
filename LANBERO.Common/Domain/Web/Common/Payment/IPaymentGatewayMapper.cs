using LANBERO.Domain.Web.Entities.PaymentAggregate;

namespace LANBERO.Domain.Web.Common.Payment;

/// <summary>
/// Turns a gateway into its stored PaymentConfig row; Factory turns the row back.
/// </summary>
public interface IPaymentGatewayMapper
{
    PaymentConfig Map(PaymentGateway paymentGateway);

    IPaymentGatewayFactory Factory { get; }
}

public interface IPaymentGatewayFactory
{
    PaymentGateway Create(PaymentConfig paymentConfig);
}
