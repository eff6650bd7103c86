/*
 * Returns the default payment gateway, taken as the first PaymentConfig the repository yields and
 * converted back through the mapper's factory; a null result raises ArgumentNullException named
 * config.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Domain.Web.Common.Payment;
using LANBERO.Domain.Web.Entities.PaymentAggregate;

namespace LANBERO.Application.Web.UseCases.PaymentConfigUseCase.Queries.GetDefault
{
    public class GetDefaultConfigQuery : IRequest<PaymentGateway>
    {
        public class GetDefaultConfigQueryHandler : BaseRequestHandler<GetDefaultConfigQuery, PaymentGateway, PaymentConfig>
        {
            private readonly IPaymentGatewayMapper paymentGatewayMapper;

            public GetDefaultConfigQueryHandler(IUnitOfWork unitOfWork,
                IPaymentGatewayMapper paymentGatewayMapper) : base(unitOfWork)
            {
                this.paymentGatewayMapper = paymentGatewayMapper;
            }

            protected async override Task<PaymentGateway> HandleRequest(GetDefaultConfigQuery request, CancellationToken cancellationToken)
            {
                // The always-true predicate with no ordering means "first" is whatever row the
                // store returns first, so with several configs the choice is not fixed by this
                // code.
                var config = await repository.FirstAsync(x =>  true);

                if (config == null)
                {
                    throw new ArgumentNullException("config");
                }

                return paymentGatewayMapper.Factory.Create(config);
            }
        }
    }
}
