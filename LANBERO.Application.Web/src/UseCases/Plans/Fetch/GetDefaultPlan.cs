/*
 * Fetches the plan treated as the default, a non-public plan whose monthly price amount is zero,
 * together with its features and each feature's type, and returns it mapped to PlanDTO. The
 * request carries no parameters.
 */
using AutoMapper;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs.Plans;
using MediatR;

namespace LANBERO.Application.Web.UseCases.Plans.Fetch
{
    public class GetDefaultPlan : IRequest<PlanDTO>
    {
        public class GetDefaultPlanHandler : IRequestHandler<GetDefaultPlan, PlanDTO>
        {
            private readonly IRepository<Plan> repository;
            private readonly IMapper mapper;

            public GetDefaultPlanHandler(IUnitOfWork unitOfWork, IMapper mapper)
            {
                repository = unitOfWork.GetRepository<Plan>();
                this.mapper = mapper;
            }

            public async Task<PlanDTO> Handle(GetDefaultPlan request, CancellationToken cancellationToken)
            {
                // The include path is built as the string "PlanFeatures.FeatureType", so features
                // and their types are loaded with the plan and are there for the mapping.
                var baseSpecification = GenericSpecification<Plan>.Build(x => x.IsPublic == false && x.MonthlyPrice.Amount == 0)
                                        .AddIncludes(nameof(Plan.PlanFeatures) + "." + nameof(PlanFeature.FeatureType));
                var plan = await repository.SingleAsync(baseSpecification);
                return mapper.Map<PlanDTO>(plan);
            }
        }
    }
}
