/*
 * Builds one FeatureType for a plan. The handler finds the plan-feature rows that match both the
 * plan id and the feature id, ordered by feature type id. It takes the FeatureType value for the
 * feature id and loads each row's key and value into it.
 */
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.UseCases.Plans.Queries;

public class GetPlanFeature : IRequest<FeatureType>
{
    public Guid PlanId { get; set; }

    public int FeatureId { get; set; }

    public class GetPlanFeatureHandler : RequestHandler<GetPlanFeature, PlanFeature, FeatureType>
    {
        public GetPlanFeatureHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        protected override async Task<FeatureType> HandleRequest(GetPlanFeature request, CancellationToken cancellationToken)
        {
            BaseSpecification<PlanFeature> specification = GenericSpecification<PlanFeature>.Build(x => x.FeatureTypeId == request.FeatureId && x.PlanId == request.PlanId)
                .AddOrderBy(x => x.FeatureTypeId);

            IEnumerable<PlanFeature> features = await repository.Find(specification);

            // With no matching rows the loop never runs, and feat comes back exactly as FromValue
            // returned it.
            FeatureType feat = CustomEnumeration.FromValue<FeatureType>(request.FeatureId);
            foreach (PlanFeature feature in features)
            {
                feat.LoadProperty(feature.FeatureKey, feature.FeatureValue);
            }

            return feat;
        }
    }
}
