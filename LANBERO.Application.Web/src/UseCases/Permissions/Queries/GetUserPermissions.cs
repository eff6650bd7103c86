/*
 * Returns the permission type names that a user holds through all of their roles in one
 * organisation, or an empty sequence when no such user is found.
 */
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Permissions.Queries
{
    public class GetUserPermissions : OrganisationRequest, IRequest<IEnumerable<string>>
    {
        public Guid UserId { get; set; }

        public class GetUserPermissionsHandler(IUnitOfWork unitOfWork) : RequestHandler<GetUserPermissions, User, IEnumerable<string>>(unitOfWork)
        {
            protected override async Task<IEnumerable<string>> HandleRequest(GetUserPermissions request, CancellationToken cancellationToken)
            {
                GenericSpecification<User> spec = new(x => x.Organisation.Id == request.OrgId && x.Id == request.UserId);
                // The single include path loads every link from the user to the permission type
                // name, which the projection below walks.
                spec.AddIncludes("UserRoles.Role.Permissions.PermissionType");

                User? user = await repository.FirstAsync(spec);

                if (user is null)
                {
                    return [];
                }

                // Names are not deduplicated, so a permission granted through two roles appears
                // twice.
                return user.UserRoles.SelectMany(x => x.Role.Permissions.Select(y => y.PermissionType.Name));
            }
        }
    }
}
