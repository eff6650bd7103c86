/*
 * Starts a password reset for an email address. The handler loads the user with its account,
 * generates a code and creates a UserResetToken through the user. It queues
 * ResetCodeGeneratedEvent carrying the code, adds the token through a second repository and
 * returns the Value from ResultExtensions.For.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;

namespace LANBERO.Application.Web.UseCases.Passwords.Reset
{
    public class ResetPasswordCommand : IRequest<bool>
    {
        public required string EmailAddress { get; set; }

        public class ResetPasswordHandler : BaseRequestHandler<ResetPasswordCommand, bool, User>
        {
            /// <summary>
            /// Tokens are added through their own repository, taken from the same unit of work as
            /// the User repository.
            /// </summary>
            private readonly IRepository<UserResetToken> userTokenRepository;
            public ResetPasswordHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
                userTokenRepository = unitOfWork.GetRepository<UserResetToken>(false);
            }

            protected async override Task<bool> HandleRequest(ResetPasswordCommand request, CancellationToken cancellationToken)
            {

                var user = await repository.SingleAsync(new UserWithUserAccountSpecification(x => x.EmailAddress.Address == request.EmailAddress));

                // Unknown addresses also answer true, so the result is the same whether or not the
                // address has an account.
                if (user == null)
                {
                    return true;
                }

                var code = Utilities.CodeGeneratorUtility.GetCode("Pxw", 9, true, 5);

                var token = user.CreateResetCode(code);

                user.AddDomainEvent(new ResetCodeGeneratedEvent(user, code));

                await userTokenRepository.Add(token);

                var outcome = await ResultExtensions.For(Result<bool>.GetResult, unitOfWork, true);

                return outcome.Value;

            }
        }
    }
}
