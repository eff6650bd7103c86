/*
 * Records a payment against a user's subscription and returns its reference. The handler loads the
 * user with subscription data, the plan and the payment config by id, builds Money from Charge and
 * Currency, and generates a reference code. It creates the Payment for the user's organisation
 * subscription, attaches the config, adds it and returns the reference through
 * ResultExtensions.For.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.PaymentAggregate;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;
using Utilities;

namespace LANBERO.Application.Web.UseCases.Payments.Create
{
    public class AddPayment : IRequest<string>
    {
        public decimal Charge { get; set; }
        public string Currency { get; set; }
        public Guid UserId { get; set; }
        public Guid PlanId { get; set; }
        public bool IsPending { get; set; }
        public BillingCycle BillingCycle { get; set; }
        public Guid PaymentConfigId { get; set; }
        /// <summary>
        /// It implements IRequestHandler directly, so it builds its own repositories rather than
        /// using a base handler's.
        /// </summary>
        public class AddPaymentHandler : IRequestHandler<AddPayment, string>
        {
            private readonly IUnitOfWork unitOfWork;
            private readonly IRepository<Payment> repository;

            private readonly IRepository<User> userRepository;
            private readonly IRepository<Plan> planRepository;
            private readonly IRepository<PaymentConfig> paymentConfigRepository;

            /// <summary>
            /// All four repositories come from the one injected unit of work, which is also the one
            /// handed to ResultExtensions.For.
            /// </summary>
            public AddPaymentHandler(IUnitOfWork unitOfWork)
            {
                this.unitOfWork = unitOfWork;
                repository = unitOfWork.GetRepository<Payment>(false);
                userRepository = unitOfWork.GetRepository<User>(false);
                planRepository = unitOfWork.GetRepository<Plan>(false);
                paymentConfigRepository = unitOfWork.GetRepository<PaymentConfig>(false);
            }

            public async Task<string> Handle(AddPayment request, CancellationToken cancellationToken)
            {
                var user = await userRepository.SingleAsync(new UserWithSubscriptionSpecification(x => x.Id == request.UserId));
                var plan = await planRepository.SingleAsync(request.PlanId);
                var paymentConfig = await paymentConfigRepository.SingleAsync(request.PaymentConfigId);

                // Money.Create returns a wrapper whose Value is read at once; Currency is limited
                // to three characters by AddPaymentValidation.
                var money = Money.Create(request.Charge, request.Currency).Value;

                var paymentRef = CodeGeneratorUtility.GetCode("PAY", 14, true, 4);

                // The subscription is reached via the user's organisation, which is why the user
                // is loaded with UserWithSubscriptionSpecification.
                var payment = Payment.CreatePayment(user.Organisation.Subscription, plan, money, paymentRef, request.IsPending, request.BillingCycle);
                payment.SetPaymentConfig(paymentConfig);
                await repository.Add(payment);
                var outcome = await ResultExtensions.For(Result<string>.GetResult, unitOfWork, paymentRef);
                return outcome.Value;
            }
        }
    }
}
