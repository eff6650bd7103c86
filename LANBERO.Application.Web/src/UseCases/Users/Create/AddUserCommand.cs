/*
 * Creates a user inside an organisation and returns the new user's id. The handler finds the
 * organisation through one of its admins, checks the email, and builds the User with a generated
 * account code and a hashed random password. It resolves each requested role name by publishing
 * GetUserRoleTypeEvent through MediatR, attaches a UserCreatedEvent, adds the user and finishes
 * through ResultExtensions.For with the unit of work.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using LANBERO.Application.Common.Requests;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using LANBERO.Application.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Shared.Enums;
using LANBERO.Domain.Web.Events;
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Guards;
using LANBERO.Domain.Events;
using System.Collections.Generic;
using System;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.Application.Web.UseCases.Users.Create;

public class AddUserCommand : OrganisationRequest, IRequest<Guid>
{
    public required string FirstName { get; set; }
    public required string LastName { get; set; }
    public required string Email { get; set; }
    public required Guid AdminUserId { get; set; }
    public IEnumerable<string>? Roles { get; set; }
    public Guid? Id {get;set;}

    public class AddUserHandler : IRequestHandler<AddUserCommand, Guid>
    {
        readonly IUnitOfWork unitOfWork;
        readonly IMapper mapper;
        readonly IMediator mediator;
        readonly IRepository<User> repository;
        readonly IRepository<UserOrganisation> organisationRepository;
        
        public AddUserHandler(IUnitOfWork unitOfWork, IMapper mapper, IMediator mediator)
        {
            this.unitOfWork = unitOfWork;
            this.mapper = mapper;
            this.mediator = mediator;
            
            // Both repositories come from the same unit of work that ResultExtensions.For receives
            // at the end of Handle.
            repository = unitOfWork.GetRepository<User>(false);
            organisationRepository = unitOfWork.GetRepository<UserOrganisation>(false);
        }

        public async Task<Guid> Handle(AddUserCommand request, CancellationToken cancellationToken)
        {
            // An admin entry matches only if its Id equals AdminUserId and its organisation's id
            // equals OrgId, so an admin of another organisation does not match.
            var org = await organisationRepository
                .SingleAsync(x => x.Admins.Any(x => x.Admin.Id == request.AdminUserId && x.Admin.Organisation.Id == request.OrgId));
            
            // The email goes through the EmailAddress value object before the user is built; a
            // malformed one is refused.
            var emailAddress = EmailAddress.Create(request.Email);
            if (!emailAddress.IsSuccess) throw new Application.Common.Exceptions.ValidationException(emailAddress.Error!);
            var user = new User(request.FirstName, request.LastName, 
                emailAddress.Value, org!);
            
            // A caller-supplied Id replaces the user's own id only when it is present and not
            // Guid.Empty.
            if (request.Id is not null && request.Id != Guid.Empty) user.SetId(request.Id.Value);
            
            // create user account
            var password = Utilities.PasswordUtility.BCryptHashPassword(
                Utilities.PasswordUtility.GetSecurePasswordCode());

            // The password is a random code hashed with BCrypt, and its plain value is neither
            // kept nor returned here. The account code comes from GetCode with the REG prefix,
            // length 12, upper-case and numeric options.
            var userAccount = new UserAccount(Utilities.CodeGeneratorUtility
                .GetCode("REG", length: 12, upper: true, numeric: true), password);
            
            user.AddUserAccount(userAccount);
            
            if (request.Roles is not null)
            {
                foreach (var role in request.Roles)
                {
                    var roleRequest = new UserRoleTypeRequest(role);
                    
                    // Publish carries roleRequest, and the check below reads roleRequest.UserRole
                    // after it returns, so a role resolves only if a notification handler fills
                    // that property in.
                    await mediator.Publish(new GetUserRoleTypeEvent(roleRequest), cancellationToken);
                    
                    // An unknown name leaves UserRole null and is skipped without error. A null
                    // Roles list gives a user with no roles.
                    if (roleRequest.UserRole is not null)
                    {
                        user.AddRole(UserRoleMapping.Create(user, roleRequest.UserRole));
                    }
                }
            }

            // The event is added after the account and roles are attached to the user it
            // references.
            user.AddDomainEvent(new UserCreatedEvent(user));
            
            await repository.Add(user);
                
            await ResultExtensions.For(Result.GetResult, unitOfWork);

            return user.Id;
        }
    }
}
