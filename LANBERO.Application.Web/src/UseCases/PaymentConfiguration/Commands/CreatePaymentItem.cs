/*
 * Creates a payment item. The handler turns the request's BasePayment into a payment config with
 * IPaymentConfigMapper and builds a PaymentItem from Name, PaymentType and that config. It adds
 * the item to the repository and hands the unit of work to ResultExtensions.For, returning
 * nothing.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Common.Payment;
using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Shared.Enums;
using LANBERO.Shared.Payment.Models;

namespace LANBERO.Application.Web.UseCases.PaymentConfiguration.Commands
{

    public class CreatePaymentItem : IRequest
    {

        public bool IsActive { get; set; }
        public string Name { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool AllowSelection { get; set; }
        public BasePayment PaymentConfig { get; set; }


        /// <summary>
        /// This base handler takes only the request and entity types, matching a request that
        /// declares no response.
        /// </summary>
        public class CreatePaymentConfigHandler : BaseRequestHandler<CreatePaymentItem, PaymentItem>
        {
            private readonly IPaymentConfigMapper paymentMapper;

            public CreatePaymentConfigHandler(IUnitOfWork unitOfWork,
                IPaymentConfigMapper paymentMapper) : base(unitOfWork)
            {
                this.paymentMapper = paymentMapper;
            }

            protected override async Task HandleRequest(CreatePaymentItem request, CancellationToken cancellationToken)
            {

                var paymentConfig = paymentMapper.Map(request.PaymentConfig);

                var paymentItem = PaymentItem.Create(request.Name, request.PaymentType, paymentConfig);

                await repository.Add(paymentItem);

                await ResultExtensions.For(Result.GetResult, unitOfWork);

            }
        }

    }

    /// <summary>
    /// Declares a class with no members.
    /// </summary>
    public class UpdatePaymentConfig
    {

    }
}
