/*
 * Signs up a user and a new organisation, then returns a JWT for the new user rather than an id.
 * The steps follow the plain signup flow, with some differences. The account also gets an OTP code
 * from OtpUtility.GetOTPCode(6), and UnLockPassword is called. No organisation event is raised.
 * After commit, the token is built from the user's id, name and email, with the same claims,
 * audience, issuer and key source as the registration-token query.
 */
using FluentValidation;
using MediatR;
using System.ComponentModel.DataAnnotations;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Providers;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.ValueObjects;
using LANBERO.Shared.Enums;
using Utilities;

namespace LANBERO.Application.Web.UseCases.Users.Signup;

public class UserSignUpWithPlanCommand : IRequest<UserToken>
{
    public required string FirstName { get; set; }
    public required string LastName { get; set; }
    public required string Email { get; set; }
    public required string Password { get; set; }
    public string OrganisationName { get; set; }
    public Guid ? PlanId { get; set; }

    public class UserSignUpWithPlanHandler(IUnitOfWork unitOfWork, IJwtConfigProvider jwtConfigProvider) : 
        RequestHandler<UserSignUpWithPlanCommand, User, UserToken>(unitOfWork)
    {
        /// <summary>
        /// A blank OrganisationName becomes "First Last's Organisation". For example, "A" and "B"
        /// give "A B's Organisation".
        /// </summary>
        private string GetOrganisationName(UserSignUpWithPlanCommand request)
        {
            if (string.IsNullOrWhiteSpace(request.OrganisationName))
            {
                return request.FirstName + " " + request.LastName + "'s Organisation";
            }
            return request.OrganisationName;
        }

        protected override async Task<UserToken> HandleRequest(UserSignUpWithPlanCommand request, CancellationToken cancellationToken)
        {
            using var transaction = unitOfWork.BeginTransaction();
            try
            {
                var organisation = new UserOrganisation(GetOrganisationName(request), new List<User>());

                var emailResult = EmailAddress.Create(request.Email);
                // The validator checks only emptiness and length, so a malformed email is refused
                // here with the error from EmailAddress.Create.
                if (!emailResult.IsSuccess) throw new Application.Common.Exceptions.ValidationException(emailResult.Error!);

                var user = new User(request.FirstName, request.LastName, emailResult.Value, organisation);
                organisation.SetAdminUser(user);

                var hashedPassword = PasswordUtility.BCryptHashPassword(request.Password);


                var userAccount = new UserAccount(CodeGeneratorUtility.GetCode("REG", 12), hashedPassword);
                // The OTP code is set before AddUserAccount, so the account is attached with the
                // code already present.
                userAccount.SetOTPCode(OtpUtility.GetOTPCode(6));
                user.AddUserAccount(userAccount);
                user.UnLockPassword();
                user.AddRole(UserRoleMapping.Create(user, UserRoleType.Subscriber));

                await repository.Add(user);

                // The transaction is committed before the token is built. The stored user
                // therefore exists by the time the token is returned.
                await Result<Guid>.GetResult.For(unitOfWork, user.Id);
                await transaction.CommitAsync(cancellationToken);

                // Authentication receives the hash computed above and the plain password from the
                // request. This is the same pairing of stored hash and supplied password that the
                // registration-token query uses.
                var authentication = Authentication.Create(user.Id.ToString(), request.FirstName + " " + request.LastName, emailResult.Value.Address
                        , hashedPassword ?? "", request.Password);

                (string, string)[] claims = [("group", $"{organisation.Id}"), ("access", "subscription")];

                // The "group" claim uses organisation.Id read after the commit, alongside the
                // fixed "subscription" access claim.
                return authentication.GetJwtToken(new JWTTokenHelper.JwtConfig() { Audience = "LANBERO", Issuer = "LANBERO Solutions", JwtKey = jwtConfigProvider.GetSigningKey()}, claims).Value;

            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }
    }
}


/// <summary>
/// Applies the same presence rules as the plain signup validator: non-empty, and at most 100
/// characters each.
/// </summary>
public class UserSignupWithPlanValidator : AbstractValidator<UserSignUpWithPlanCommand>
{
    public UserSignupWithPlanValidator()
    {
        RuleFor(v => v.FirstName)
            .NotEmpty()
            .MaximumLength(100);

        RuleFor(v => v.LastName)
            .NotEmpty()
            .MaximumLength(100);

        RuleFor(v => v.Email)
            .NotEmpty()
            .MaximumLength(100);

        RuleFor(v => v.Password)
            .NotEmpty()
            .MaximumLength(100);
    }
}
