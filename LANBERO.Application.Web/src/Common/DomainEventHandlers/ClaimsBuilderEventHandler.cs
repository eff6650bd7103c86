/*
 * Answers a claims-building domain event by asking MediatR for the permissions of the organisation
 * and user named on the event's claims, then writing those permissions back onto the same claims
 * object.
 */
using MediatR;
using LANBERO.Application.Web.UseCases.Permissions.Queries;
using LANBERO.Domain.Common;
using LANBERO.Domain.Events;

namespace LANBERO.Application.Web.Common.DomainEventHandlers
{
    public class ClaimsBuilderEventHandler : DomainEventHandler<BuildClaimsEvent>
    {
        private readonly IMediator mediator;

        public ClaimsBuilderEventHandler(IMediator mediator)
        {
            this.mediator = mediator;
        }
        public override async Task HandleAsync(BuildClaimsEvent @event, CancellationToken cancellationToken)
        {
            var result = await mediator.Send(new GetUserPermissions() 
            { 
                OrgId = @event.AuthenticationClaims.OrganisationId, 
                UserId = @event.AuthenticationClaims.UserId
            });

            // Each permission string x becomes the pair ("Permission", x), so three permissions
            // give three pairs passed together to SetClaims.
            @event.AuthenticationClaims.SetClaims(result.Select(x => ("Permission", x)).ToArray());
        }
    }
}
