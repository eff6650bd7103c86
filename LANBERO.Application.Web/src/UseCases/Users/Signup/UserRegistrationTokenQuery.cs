/*
 * Issues a JWT for an existing user from a user name and password. The user is looked up by email
 * address among users that have an account. The stored password and the supplied one go to
 * Authentication.Create. The token carries the organisation id as "group" and "subscription" as
 * "access", and is signed with the key from IJwtConfigProvider.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Common.Providers;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Users.Authenticate.DTO;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.ValueObjects;

namespace LANBERO.Application.Web.UseCases.Users.Signup;

public class UserRegistrationTokenQuery: IRequest<UserToken>
{
    public required UserCredentialDTO UserCredential { get; set; }


    public class UserRegistrationTokenHandler(IUnitOfWork unitOfWork, IJwtConfigProvider jwtConfigProvider) : 
        RequestHandler<UserRegistrationTokenQuery, User, UserToken>(unitOfWork)
    {
        protected override async Task<UserToken> HandleRequest(UserRegistrationTokenQuery request, CancellationToken cancellationToken)
        {
            // An email that matches no user, or matches a user without an account, raises
            // ForbiddenAccessException.
            var user = await repository.SingleAsync(new UserWithUserAccountSpecification(x => x.UserAccount != null && 
                        x.EmailAddress.Address == request.UserCredential.UserName)) ?? throw new ForbiddenAccessException();

            // A null stored password is passed on as an empty string.
            var authentication = Authentication.Create(user.Id.ToString(), user.FirstName + " " + user.LastName, user.EmailAddress.Address
                        , user.UserAccount.Password ?? "", request.UserCredential.Password);

            (string, string)[] claims = [("group", $"{user.Organisation.Id}"), ("access", "subscription")];

            return authentication.GetJwtToken(new JWTTokenHelper.JwtConfig() { Audience = "LANBERO", Issuer = "LANBERO Solutions", JwtKey = jwtConfigProvider.GetSigningKey() }, claims).Value;

        }
    }
}
