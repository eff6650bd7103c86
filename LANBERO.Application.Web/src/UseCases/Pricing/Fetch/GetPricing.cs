/*
 * Fetches one plan's pricing. The validator requires a non-empty plan id. The handler loads the
 * plan by id through PlanSpecification and maps it to PricingDTO with AutoMapper.
 */
using AutoMapper;
using FluentValidation;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Plans.Specification;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs;

namespace LANBERO.Application.Web.UseCases.Pricing.Fetch;

public class GetPricingQuery : IRequest<PricingDTO>
{
    public Guid PlanId { get; set; }

    public class GetPricingQueryHandler : BaseRequestHandler<GetPricingQuery, PricingDTO, Plan>
    {
        private readonly IMapper mapper;

        public GetPricingQueryHandler(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork)
        {
            this.mapper = mapper;
        }

        protected override async Task<PricingDTO> HandleRequest(GetPricingQuery request, CancellationToken cancellationToken)
        {
            Plan? plan = await repository.SingleAsync(new PlanSpecification(request.PlanId));

            // A missing plan raises NotFoundException instead of returning null, so a caller gets
            // either a mapped PricingDTO or an exception.
            return plan != null ? mapper.Map<PricingDTO>(plan) : throw new NotFoundException();
        }
    }
}

public class GetPricingValidation : AbstractValidator<GetPricingQuery>
{
    public GetPricingValidation()
    {
        RuleFor(x => x.PlanId).NotEmpty();
    }
}
