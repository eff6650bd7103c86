/*
 * Lists public plans as a paginated list of pricing entries. The handler first makes one
 * FeatureType prototype for each stored FeatureTypeItem by resolving its type name through
 * reflection. It then queries the first ten public plans with their features. For each plan it
 * clones the prototypes, loads them from that plan's feature rows and attaches them before mapping
 * to PricingDTO.
 */
using System.Linq.Expressions;
using AutoMapper;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs;
using LANBERO.Shared.Enums;
using LANBERO.Shared.Models;

namespace LANBERO.Application.Web.UseCases.Pricing.Fetch;

public class GetPricingsQuery : IRequest<PaginatedList<PricingDTO>>
{
    public class GetPricingsQueryHandler : BaseRequestHandler<GetPricingsQuery, PaginatedList<PricingDTO>, Plan>
    {
        private readonly IMapper mapper;

        public GetPricingsQueryHandler(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork)
        {
            this.mapper = mapper;
        }

        protected override async Task<PaginatedList<PricingDTO>> HandleRequest(GetPricingsQuery request, CancellationToken cancellationToken)
        {
            BaseSpecification<Plan> specification = new GenericSpecification<Plan>(x => x.IsPublic == true)
                .AddIncludes("PlanFeatures.FeatureType")
                .AddPaging(1, 10);

            var featureTypes = new List<FeatureType>();

            IEnumerable<FeatureTypeItem> featureTypeItems = await unitOfWork.GetGenericRepository<FeatureTypeItem>().Find(x => true);
            foreach (FeatureTypeItem typeItem in featureTypeItems)
            {
                // Type.GetType returns null for a name it cannot resolve, and that item is
                // skipped.
                Type? ft = Type.GetType(typeItem.FeatureTypeName);

                if (ft is null) continue;

                // Activator needs a constructor taking the id and the name; a created object that
                // is not a FeatureType is left out.
                if (Activator.CreateInstance(ft, typeItem.Id, typeItem.Name) is FeatureType instance)
                {
                    featureTypes.Add(instance);
                }
            }

            IQueryable<Plan> query = repository.GetQuery(specification);
            var plans = await query.ProjectToListAsync(p =>
            {
                // Each plan gets fresh clones, so values loaded for one plan do not leak into the
                // prototypes or into other plans.
                var instances = featureTypes
                    .Select(x => x.Clone() as FeatureType)
                    .ToList();

                if (instances == null) return;

                foreach (IGrouping<int, PlanFeature> featureGroup in p.PlanFeatures.GroupBy(x => x.FeatureTypeId))
                {
                    // Feature rows whose type id matches no prototype are ignored.
                    FeatureType? featureType = instances.FirstOrDefault(x => x!.Id == featureGroup.Key);
                    if (featureType != null)
                    {
                        foreach (PlanFeature pf in featureGroup)
                        {
                            featureType.LoadProperty(pf.FeatureKey, pf.FeatureValue);
                        }
                    }
                }

                p.AddFeatureTypes(instances.ToArray()!);
            });

            // The page number 1 and size 10 repeat the fixed AddPaging values used for the query.
            return new PaginatedList<PricingDTO>(mapper.Map<IList<PricingDTO>>(plans).AsReadOnly(), specification.Total, 1, 10);
        }
    }
}
