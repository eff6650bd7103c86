/*
 * Stores a payment gateway configuration. The handler converts the incoming PaymentGateway to a
 * PaymentConfig with IPaymentGatewayMapper, adds it to the repository, hands the unit of work to
 * ResultExtensions.For and returns the request's gateway.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Common.Payment;
using LANBERO.Domain.Web.Entities.PaymentAggregate;

namespace LANBERO.Application.Web.UseCases.PaymentConfigUseCase.Commands.AddConfig
{
    public class AddConfigCommand : IRequest<PaymentGateway>
    {
        public required PaymentGateway PaymentGateway { get; set; }

        public class AddConfigCommandHandler : BaseRequestHandler<AddConfigCommand, PaymentGateway, PaymentConfig>
        {
            private readonly IPaymentGatewayMapper paymentGatewayMapper;

            public AddConfigCommandHandler(IUnitOfWork unitOfWork,
                IPaymentGatewayMapper paymentGatewayMapper) : base(unitOfWork)
            {
                this.paymentGatewayMapper = paymentGatewayMapper;
            }

            protected async override Task<PaymentGateway> HandleRequest(AddConfigCommand request, CancellationToken cancellationToken)
            {
                var paymentConfig = paymentGatewayMapper.Map(request.PaymentGateway);

                await repository.Add(paymentConfig);

                // The result of this call is awaited but not used.
                await ResultExtensions.For(Result.GetResult, unitOfWork);

                // The caller gets back its own input object, not the stored PaymentConfig or
                // anything the store assigned to it.
                return request.PaymentGateway;
            }
        }
    }
}
