/*
 * Returns the subscription of the organisation named in the request, but only when the given user
 * belongs to that organisation. The handler filters on organisation id and user membership, loads
 * the plan and current plan history without change tracking, and maps the result to
 * SubscriptionDTO. The validator only checks that the user id is non-empty.
 */
using AutoMapper;
using FluentValidation;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Guards;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Tenants;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Fetch;

public class GetUserSubscriptionQuery : OrganisationRequest, IRequest<SubscriptionDTO>
{
    public Guid UserId { get; set; }

    public class GetUserSubscriptionHandler : BaseRequestHandler<GetUserSubscriptionQuery, SubscriptionDTO, Subscription>
    {
        private readonly IMapper mapper;

        public GetUserSubscriptionHandler(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork)
        {
            this.mapper = mapper;
        }

        protected override async Task<SubscriptionDTO> HandleRequest(GetUserSubscriptionQuery request, CancellationToken cancellationToken)
        {
            // OrgId comes from OrganisationRequest; a user who is not among the organisation's
            // users yields no match.
            var specification = new GenericSpecification<Subscription>(x => x.Organisation.Id == request.OrgId && x.Organisation.Users.Any(x => x.Id == request.UserId));
            specification
                .AddIncludes("Plan", "CurrentPlanHistory")
                .SetNoTracking();

            Subscription subscription = await repository.SingleAsync(specification);
            // Stops a missing subscription here, so mapping never receives null.
            Guard.Against.Null(subscription);

            return mapper.Map<SubscriptionDTO>(subscription);
        }
    }
}

public class GetUserSubscriptionValidation : AbstractValidator<GetUserSubscriptionQuery>
{
    public GetUserSubscriptionValidation()
    {
        RuleFor(x => x.UserId).NotEmpty();
    }
}
