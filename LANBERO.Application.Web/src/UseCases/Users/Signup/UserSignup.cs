/*
 * Registers a new user together with a new organisation in one transaction. The handler builds the
 * organisation and checks the email format. It then creates the user as the organisation's admin
 * with a BCrypt-hashed password, a registration code and the Subscriber role. Before adding the
 * user and committing, it raises an OrganisationCreatedEvent with a monthly cycle. The validator
 * at the end checks only presence and length of the four required strings.
 */
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;
using LANBERO.Domain.ValueObjects;
using LANBERO.Shared.Enums;
using Utilities;

namespace LANBERO.Application.Web.UseCases.Users.Signup;

public class UserSignup: IRequest<Guid>
{
    public required string FirstName { get; set; }
    public required string LastName { get; set; }
    public required string Email { get; set; }
    public required string Password { get; set; }
    public string OrganisationName { get; set; }
    public Guid ? PlanId { get; set; }

    public class UserSignupHandler : IRequestHandler<UserSignup, Guid>
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IRepository<User> repository;

        public UserSignupHandler(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
            repository = unitOfWork.GetRepository<User>();
        }

        public async Task<Guid> Handle(UserSignup request, CancellationToken cancellationToken)
        {
            using var transaction = unitOfWork.BeginTransaction();
            try
            {
                // The only repository call in this handler adds the user. The organisation is
                // linked to the user and made its admin below.
                var organisation = new UserOrganisation(GetOrganisationName(request), new List<User>());

                // The validator checks only emptiness and length, so a malformed email is refused
                // here.
                var emailResult = EmailAddress.Create(request.Email);
                if (!emailResult.IsSuccess) throw new Application.Common.Exceptions.ValidationException(emailResult.Error!);

                var user = new User(request.FirstName, request.LastName, emailResult.Value, organisation);
                organisation.SetAdminUser(user);

                var hashedPassword = PasswordUtility.BCryptHashPassword(request.Password);

                // The account gets a code generated with prefix "REG" and length argument 12,
                // together with the BCrypt hash. The plain password is not stored on the account.
                var userAccount = new UserAccount(CodeGeneratorUtility.GetCode("REG", 12), hashedPassword);

                user.AddUserAccount(userAccount);
                user.AddRole(UserRoleMapping.Create(user, UserRoleType.Subscriber));

                // The event is dated with the user's CreatedOn and fixes the cycle at Monthly.
                // OrganisationName and PlanId from the request play no part in it.
                user.AddDomainEvent(new OrganisationCreatedEvent(organisation, user.CreatedOn, BillingCycle.Monthly));
                await repository.Add(user);
                // The Result returned here wraps the user's id, and its Value is what the handler
                // returns after commit.
                var commit = await Result<Guid>.GetResult.For(unitOfWork, user.Id);
                await transaction.CommitAsync(cancellationToken);

                return commit.Value;
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only OrganisationName falls back to the user's name. For
        /// example, first name "A" and last name "B" give "A B's Organisation".
        /// </summary>
        private string GetOrganisationName(UserSignup request)
        {
            if (string.IsNullOrWhiteSpace(request.OrganisationName))
            {
                return request.FirstName + " " + request.LastName + "'s Organisation";
            }
            return request.OrganisationName;
        }
    }
}


/// <summary>
/// Each name, the email and the password must be non-empty and at most 100 characters.
/// FluentValidation's NotEmpty also rejects whitespace-only strings.
/// </summary>
public class UserSignupValidator : AbstractValidator<UserSignup>
{
    public UserSignupValidator()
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
