/*
 * Resolves the role name on a role request to a UserRoleType by display name and sets it on the
 * request. Any exception is caught and ignored, so the request may be left without a role.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Events;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.Common.DomainEventHandlers
{
    public class RoleRequestEventHandler : DomainEventHandler<GetUserRoleTypeEvent>
    {
        public override Task HandleAsync(GetUserRoleTypeEvent @event, CancellationToken cancellationToken)
        {
            try
            {
                var role = CustomEnumeration.FromDisplayName<UserRoleType>(@event.RoleRequest.RoleName);

                // An existing UserRole is kept even when the name resolves to a different role.
                if (role is not null && (@event.RoleRequest.UserRole == null))
                {
                    @event.RoleRequest.SetRole(role);
                }
            }
            catch
            { }
            return Task.CompletedTask;
        }
    }
}
