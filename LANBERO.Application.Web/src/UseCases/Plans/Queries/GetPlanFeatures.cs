/*
 * Builds every known feature type and fills in the values one plan sets for them. Each stored
 * feature type row is turned into a FeatureType instance from its type name, then the plan's
 * PlanFeature rows are grouped by feature type and their key/value pairs loaded onto the matching
 * instance. FeatureEqualityComparer compares feature types by Name and Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common;
using LANBERO.Shared.Enums;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Domain.Common;

namespace LANBERO.Application.Web.UseCases.Plans.Queries
{
    public class GetPlanFeatures : PaginatedRequest<IEnumerable<FeatureType>>
    {
        public Guid PlanId { get; set; }

        public class GetPlanFeaturesHandler : RequestHandler<GetPlanFeatures, PlanFeature, IEnumerable<FeatureType>>
        {
            public GetPlanFeaturesHandler(IUnitOfWork unitOfWork) : base(unitOfWork)
            {
            }

            protected override async  Task<IEnumerable<FeatureType>> HandleRequest(GetPlanFeatures request, CancellationToken cancellationToken)
            {
                var featureTypes = new List<FeatureType>();
                // The predicate x => true reads every feature type row, not only those the plan
                // uses.
                var featureTypeItems = await unitOfWork.GetGenericRepository<FeatureTypeItem>().Find(x => true);

                foreach (var item in featureTypeItems)
                {
                    // Type.GetType returns null for a name it cannot resolve, and such rows are
                    // skipped; types outside the calling assembly and core library resolve only
                    // from assembly-qualified names.
                    var type = System.Type.GetType(item.FeatureTypeName);
                    if(type != null)
                    {                        
                        // The resolved type needs a constructor taking the Id and Name in that
                        // order, or Activator.CreateInstance throws; an instance that is not a
                        // FeatureType is dropped.
                        var instance = Activator.CreateInstance(type, item.Id, item.Name);
                        if(instance is FeatureType featureType)
                        {
                            featureTypes.Add(featureType);
                        }
                    }
                }

                var baseSpecification = GenericSpecification<PlanFeature>.Build(x => x.PlanId == request.PlanId).AddOrderBy(x => x.FeatureTypeId);
                var planFeatureList = await repository.Find(baseSpecification);
                // For example, three rows with FeatureTypeId 2 form one group, and all three
                // key/value pairs are loaded onto the feature type whose Id is 2.
                var planFeatureGroups = planFeatureList.GroupBy(x => x.FeatureTypeId);

                foreach(var featureGroup in planFeatureGroups)
                {
                    var featureType = featureTypes.FirstOrDefault(x => x.Id == featureGroup.Key);
                    if(featureType != null)
                    {
                        foreach(var feature in featureGroup)
                        {
                            featureType.LoadProperty(feature.FeatureKey, feature.FeatureValue);                          
                        }
                    }
                }

                // Feature types with no rows for this plan are still returned, holding only what
                // their constructor set.
                return featureTypes;
            }
        }
    }

    public class FeatureEqualityComparer : IEqualityComparer<FeatureType>
    {
        public bool Equals(FeatureType x, FeatureType y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            // Two feature types are equal when both Name and Id match; null equals only null.
            return x.Name == y.Name && x.Id == y.Id;
        }

        public int GetHashCode(FeatureType obj)
        {
            if (obj == null)
                return 0;

            int hashName = obj.Name == null ? 0 : obj.Name.GetHashCode();
            int hashCode = obj.Id.GetHashCode();
            // Equal objects have equal Name and Id hashes, so their XOR matches too, keeping the
            // hash consistent with Equals.
            return hashName ^ hashCode;
        }
    }

}
