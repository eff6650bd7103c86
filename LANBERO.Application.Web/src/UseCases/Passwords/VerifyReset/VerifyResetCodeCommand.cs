/*
 * Checks a reset code without using it up. The handler finds the unexpired token by code, rejects
 * a missing token or one past ExpiresOn, and returns true. It saves nothing, so the same code
 * still works for ChangePasswordCommand.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Passwords.Specifications;
using LANBERO.Domain.Guards;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Passwords.VerifyReset
{
    public class VerifyResetCodeCommand : IRequest<bool>
    {
        public required string ResetCode { get; set; }
        public class VerifyResetCodeRequestHandler : BaseRequestHandler<VerifyResetCodeCommand, bool, UserResetToken>
        {
            public VerifyResetCodeRequestHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
            }

            protected async override Task<bool> HandleRequest(VerifyResetCodeCommand request, CancellationToken cancellationToken)
            {
                var token = await repository.SingleAsync(new ResetTokenWithUserSpecification(request.ResetCode));

                Guard.Against.Null(token, message: "Invalid reset code");


                // No grace is added here, unlike ChangePasswordCommand's 30 seconds, so a code
                // checked just after ExpiresOn fails here yet may still change the password.
                Guard.Against.LessThan(token.ExpiresOn, DateTimeOffset.UtcNow, message: "Reset code has timed out");


                if (token.Expired)
                {
                    throw new Application.Common.Exceptions.ValidationException("Token is not valid");
                }

                return true;
            }
        }
    }
}
