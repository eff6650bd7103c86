/*
 * Loads a single plan by Id, including its features and each feature's FeatureType, and returns it
 * mapped to PlanDTO. GetPlanValidation in GetPlansQuery.cs requires the Id to be non-empty.
 */
using AutoMapper;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs.Plans;
using MediatR;

namespace LANBERO.Application.Web.UseCases.Plans.Fetch
{
    public class GetPlanQuery : IRequest<PlanDTO>
    {
        public Guid PlanId { get; set; }

        public class GetPlanHandler : IRequestHandler<GetPlanQuery, PlanDTO>
        {
            private readonly IRepository<Plan> repository;
            private readonly IMapper mapper;

            public GetPlanHandler(IUnitOfWork unitOfWork, IMapper mapper)
            {
                repository = unitOfWork.GetRepository<Plan>();
                this.mapper = mapper;
            }

            public async Task<PlanDTO> Handle(GetPlanQuery request, CancellationToken cancellationToken)
            {
                // The filter matches on Id only, with no visibility check, so private plans are
                // returned too; the include path matches the default-plan query so both map
                // features the same way.
                var baseSpecification = GenericSpecification<Plan>.Build(x => x.Id == request.PlanId)                                    
                                    .AddIncludes(nameof(Plan.PlanFeatures) + "." + nameof(PlanFeature.FeatureType));

                var plan = await repository.SingleAsync(baseSpecification);
                return mapper.Map<PlanDTO>(plan);
            }
        }
    }
}
