/*
 * Completes a password reset from a reset code. The handler finds the unexpired UserResetToken
 * with its user and rejects it when it is more than 30 seconds past ExpiresOn. It then marks the
 * token expired, stores a BCrypt hash of the new password, unlocks the account and queues
 * PasswordChangedEvent before handing the unit of work to ResultExtensions.For.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Passwords.Specifications;
using LANBERO.Domain.Guards;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;
using Utilities;

namespace LANBERO.Application.Web.UseCases.Passwords.Change
{
    public class ChangePasswordCommand : IRequest<bool>
    {
        public required string Password { get; set; }
        public required string PasswordConfirm { get; set; }
        public required string ResetCode { get; set; }

        public class ChangePasswordRequestHandler : BaseRequestHandler<ChangePasswordCommand, bool, UserResetToken>
        {
            public ChangePasswordRequestHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
            }

            protected async override Task<bool> HandleRequest(ChangePasswordCommand request, CancellationToken cancellationToken)
            {
                var token = await repository.SingleAsync(new ResetTokenWithUserSpecification(request.ResetCode));

                Guard.Against.Null(token, message: "Invalid reset code");


                // ExpiresOn gets a 30-second grace: a token expiring at 10:00:00 is compared as
                // 10:00:30, so a request at 10:00:20 still passes.
                Guard.Against.LessThan(token.ExpiresOn.AddSeconds(30), DateTimeOffset.UtcNow, message: "Reset code has timed out");


                // Expiring the token first makes the code single-use, since
                // ResetTokenWithUserSpecification only finds tokens whose Expired flag is false.
                token.SetExpired();

                token.User.UpdatePassword(PasswordUtility.BCryptHashPassword(request.Password));

                token.User.UnLockAccount();

                token.AddDomainEvent(new PasswordChangedEvent(token.User));

                var outcome = await ResultExtensions.For(Result<bool>.GetResult, unitOfWork, true);

                return outcome.Value;
            }
        }
    }
}
