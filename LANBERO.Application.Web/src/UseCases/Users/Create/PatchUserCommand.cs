/*
 * Updates an existing user from a UserDTO. The handler loads the user with its reset token, scoped
 * to the request's organisation, and overwrites the lock, verification and name fields. When the
 * DTO lists roles, it syncs role mappings by name, then updates the user and finishes through
 * ResultExtensions.For with the user's id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LANBERO.Application.Web.UseCases.Users.Specification;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Common.Requests;
using LANBERO.Domain.Events;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Users;

namespace LANBERO.Application.Web.UseCases.Users.Create;

public class PatchUserCommand : OrganisationRequest, IRequest
{
	public required UserDTO UserDto { get; set; }

	public class PatchUserCommandHandler : BaseRequestHandler<PatchUserCommand, User>
    {
	    readonly IMediator mediator;
	    
        public PatchUserCommandHandler(IUnitOfWork unitOfWork, IMediator mediator) 
	        : base(unitOfWork)
        {
	        this.mediator = mediator;
        }

        protected override async Task HandleRequest(PatchUserCommand request, CancellationToken cancellationToken)
        {
            // A null OrgId is passed on as Guid.Empty. If no user is found, a ValidationException
            // stops the patch before anything changes.
            var existingUser = await repository.SingleAsync(new UserWithResetTokenSpecification(request.UserDto.Id, request.OrgId ?? Guid.Empty)) 
                               ?? throw new ValidationException("User does not exist");
            
            // update user
            existingUser.SetAccountLock(request.UserDto.AccountLocked);
            // All four fields are copied as given, so a DTO with default values overwrites the
            // stored ones.
            existingUser.SetEmailVerified(request.UserDto.EmailVerified);
            existingUser.SetFirstName(request.UserDto.FirstName);
            existingUser.SetLastName(request.UserDto.LastName);
            
            // update roles
            if (request.UserDto.Roles != null)
            {
	            // remove redundant roles
	            var keptRoles = existingUser.UserRoles.Where(x => request.UserDto.Roles.Any(y => y == x.Role.Name)).ToList();
	            // keptRoles holds the mappings whose role name is in the request. Every other
	            // existing mapping lands here and is deleted.
	            var redundantRoles = existingUser.UserRoles.Except(keptRoles).ToList();
	            // Names are compared with exact string equality. Example: existing Admin and
	            // Viewer, requested Viewer and Editor, gives Admin removed and Editor added. A
	            // name repeated in the request appears here once per repeat. A null Roles list
	            // leaves every mapping untouched, while an empty list removes them all.
	            var addedRoles = request.UserDto.Roles.Where(x => !existingUser.UserRoles.Any(y => y.Role.Name == x)).ToList();
	            
	            unitOfWork.GetRepository<UserRoleMapping>(false).RemoveRange(redundantRoles);
	            
	            // add new roles
	            foreach (var role in addedRoles)
	            {
		            var roleRequest = new UserRoleTypeRequest(role);
		            await mediator.Publish(new GetUserRoleTypeEvent(roleRequest), cancellationToken);

		            // Names that resolve to no role are skipped without error.
		            if (roleRequest.UserRole is not null)
		            {
			            var mapping = UserRoleMapping
				            .Create(existingUser, roleRequest.UserRole);
			            
			            // New mappings go straight to the UserRoleMapping repository rather than
			            // through the user.
			            await unitOfWork.GetRepository<UserRoleMapping>(false).Add(mapping);
		            }
	            }
            }

            repository.Update(existingUser);
            
            await ResultExtensions.For(Result<Guid>.GetResult, unitOfWork, existingUser.Id);
        }
    }
}
