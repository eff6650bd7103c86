/*
 * Changes a user's password after checking the current one. The handler loads the user by UserId
 * and the request's OrgId and fails the null guard when the user is absent. It verifies
 * OldPassword against the stored BCrypt hash, then stores a new hash, unlocks the account, queues
 * PasswordChangedEvent and returns the Value from ResultExtensions.For.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.Guards;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;
using Utilities;

namespace LANBERO.Application.Web.UseCases.Passwords.Update
{
    public class UpdatePasswordCommand : OrganisationRequest, IRequest<bool>
    {
        public Guid UserId { get; set; }
        public required string Password { get; set; }
        public required string PasswordConfirm { get; set; }
        public required string OldPassword { get; set; }

        public class UpdatePasswordRequestHandler : BaseRequestHandler<UpdatePasswordCommand, bool, User>
        {
            public UpdatePasswordRequestHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
            }

            protected async override Task<bool> HandleRequest(UpdatePasswordCommand request, CancellationToken cancellationToken)
            {
                // The lookup takes both UserId and OrgId; OrgId is read through .Value, so the
                // request must arrive with it set.
                var user = await repository.SingleAsync(new UserWithUserAccountSpecification(request.UserId, request.OrgId!.Value));

                Guard.Against.Null(user);

                // A missing old password is checked as an empty string; any mismatch raises a
                // ValidationException whose message does not say which field was wrong.
                if (!PasswordUtility.BCryptVerifyPassword(request.OldPassword ?? "", user?.UserAccount?.Password))
                {
                    throw new Application.Common.Exceptions.ValidationException("Please provide current password and new password");
                }

                user?.UpdatePassword(PasswordUtility.BCryptHashPassword(request.Password));

                user?.UnLockAccount();

                user?.AddDomainEvent(new PasswordChangedEvent(user));

                var outcome = await ResultExtensions.For(Result<bool>.GetResult, unitOfWork, true);

                return outcome.Value;

            }
        }
    }
}
