/*
 * Reads subscriptions either one by id, mapped from the loaded entity, or as a page of all of them
 * projected in the query to SubscriptionDTO. Both handlers use SubscriptionSpecification, and only
 * the single lookup has a validator, which rejects an empty id.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Subscriptions.Specification;
using LANBERO.Domain.Guards;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Shared.DTOs.Tenants;
using LANBERO.Shared.Models;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Fetch
{
    public class GetSubscriptionQuery : IRequest<SubscriptionDTO>
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Fetches the entity with its includes and then maps it in memory, unlike the list
        /// handler, which projects inside the query.
        /// </summary>
        public class GetSubscriptionHandler(IUnitOfWork unitOfWork, IMapper mapper)
            : RequestHandler<GetSubscriptionQuery, Subscription, SubscriptionDTO>(unitOfWork)
        {
            private readonly IMapper mapper = mapper;

            protected override async Task<SubscriptionDTO> HandleRequest(GetSubscriptionQuery request, CancellationToken cancellationToken)
            {
                var subscription = await repository.SingleAsync(new SubscriptionSpecification(request.Id));
                // If no subscription has this id, the guard throws rather than letting null be
                // mapped.
                Guard.Against.Null(subscription);
                return mapper.Map<SubscriptionDTO>(subscription);
            }
        }
    }

    public class GetSubscriptionsQuery : PaginatedRequest, IRequest<PaginatedList<SubscriptionDTO>>
    {
        public class GetSubscriptionsHandler(IUnitOfWork unitOfWork, IMapper mapper)
            : RequestHandler<GetSubscriptionsQuery, Subscription, PaginatedList<SubscriptionDTO>>(unitOfWork)
        {
            private readonly IMapper mapper = mapper;

            protected override async Task<PaginatedList<SubscriptionDTO>> HandleRequest(GetSubscriptionsQuery request, CancellationToken cancellationToken)
            {
                // The parameterless specification passes no predicate, so every subscription is
                // paged; PageNumber and PageSize come from PaginatedRequest.
                return await repository.GetQuery(new SubscriptionSpecification())
                    .ProjectTo<SubscriptionDTO>(mapper.ConfigurationProvider)
                    .PaginatedListAsync(request.PageNumber, request.PageSize);
            }
        }
    }

    public class GetSubscriptionValidation : AbstractValidator<GetSubscriptionQuery>
    {
        public GetSubscriptionValidation()
        {
            // Guid.Empty, which an Id that was never set would hold, fails this rule.
            RuleFor(x => x.Id).NotEmpty();
        }
    }
}
