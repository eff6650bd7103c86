/*
 * Sets a password using an account's OTP or activation code. The handler builds a User predicate
 * from IsOTP, loads the matching user with its account and returns false when none matches.
 * Otherwise it allows the change only within 1200 seconds of AccountActivatedOn. It then hashes
 * the password with BCrypt, unlocks the account, queues PasswordChangedEvent and returns the Value
 * from ResultExtensions.For.
 */
using System.Linq.Expressions;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Passwords.Specifications;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.Guards;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;
using Utilities;

namespace LANBERO.Application.Web.UseCases.Passwords.Change
{
    public class SetPasswordCommand : IRequest<bool>
    {
        public required string Password { get; set; }
        public required string PasswordConfirm { get; set; }
        public required string ResetCode { get; set; }
        public bool IsOTP { get; set; }
        public class SetPasswordRequestHandler : BaseRequestHandler<SetPasswordCommand, bool, User>
        {
            public SetPasswordRequestHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
            }

            protected async override Task<bool> HandleRequest(SetPasswordCommand request, CancellationToken cancellationToken)
            {
                var predicate = (Expression<Func<User, bool>>)(x => x.UserAccount != null);

                // IsOTP picks which stored code ResetCode is compared to: OTPCode when true,
                // ActivationCode when false.
                if (request.IsOTP)
                {
                    predicate = predicate.Merge(x => x.UserAccount!.OTPCode == request.ResetCode);
                }
                else
                {
                    predicate = predicate.Merge(x => x.UserAccount!.ActivationCode == request.ResetCode);
                }

                var user = await repository.SingleAsync(new UserWithUserAccountSpecification(predicate));

                // Unlike the reset-token flow, an unknown code yields false instead of an
                // exception.
                if (user == null || user.UserAccount == null)
                {
                    return false;
                }

                Guard.Against.Null(user.UserAccount.AccountActivatedOn, message: "Account not yet activated");


                // 1200 seconds is 20 minutes: an account activated at 09:00:00 can set its
                // password until 09:20:00, after which the guard raises the forgot-password
                // message.
                Guard.Against.LessThan(user.UserAccount.AccountActivatedOn.Value.AddSeconds(1200), DateTimeOffset.UtcNow, message: "Password set period has elapsed, please use the forgot password feature.");

                user.UpdatePassword(PasswordUtility.BCryptHashPassword(request.Password));

                user.UnLockAccount();

                user.AddDomainEvent(new PasswordChangedEvent(user));

                var outcome = await ResultExtensions.For(Result<bool>.GetResult, unitOfWork, true);

                return outcome.Value;
            }
        }
    }
}
