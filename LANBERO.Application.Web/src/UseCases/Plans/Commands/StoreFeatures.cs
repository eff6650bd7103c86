/*
 * Stores feature settings for a plan as key/value rows. Each requested feature type is expanded
 * into key/value pairs. A pair whose feature type id and key already exist on the plan has its
 * value overwritten; otherwise a new plan feature row is added. All changes are committed in one
 * call at the end.
 */
using MediatR;
using System;
using System.Collections.Generic;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Application.Web.UseCases.Plans.Commands
{
    public class StoreFeatures : IRequest
    {
        public Guid PlanId { get; set; }
        public IEnumerable<FeatureType> FeatureTypes { get; set; } = new List<FeatureType>();


        public class StoreFeaturesHandler(IUnitOfWork unitOfWork) : RequestHandler<StoreFeatures, Plan>(unitOfWork)
        {
            protected override async Task HandleRequest(StoreFeatures request, CancellationToken cancellationToken)
            {
                // Loading PlanFeatures with their FeatureType lets the lookup below find existing
                // rows; a null result stops with the Unknown plan exception.
                Plan? plan = await repository.SingleAsync(new GenericSpecification<Plan>(x => x.Id == request.PlanId).AddIncludes("PlanFeatures.FeatureType")) ?? throw new Exception("Unknown plan");

                IRepository<PlanFeature> planFeatureRepo = unitOfWork.GetRepository<PlanFeature>(false);
                try
                {
                    foreach (FeatureType feature in request.FeatureTypes)
                    {
                        IList<KeyValuePair<string, string>> featurePairs = feature.GetKeyValuePairs();

                        foreach (KeyValuePair<string, string> pair in featurePairs)
                        {
                            // Rows are matched on feature type id together with key, so the same
                            // key under different feature types stays separate.
                            PlanFeature? existingFeature = plan.PlanFeatures.FirstOrDefault(x => x.FeatureTypeId == feature.Id && x.FeatureKey == pair.Key);

                            if (existingFeature is null)
                            {
                                PlanFeature newPlanFeature = PlanFeature.CreateFeature(plan, new FeatureTypeItem(feature.Id, feature.Name), pair.Key, pair.Value);
                                await planFeatureRepo.Add(newPlanFeature);
                            }
                            else
                            {
                                existingFeature.FeatureValue = pair.Value;
                                planFeatureRepo.Update(existingFeature);
                            }

                        }

                    }

                    await unitOfWork.GetResult(true);
                }
                catch (Exception ex)
                {
                    string message = ex.GetBaseException().Message;

                    // The innermost exception's message is compared exactly. A commit reporting no
                    // changes, such as resubmitting identical values, counts as success, and any
                    // other failure is rethrown.
                    if (message != "No changes was made")
                    {
                        throw;
                    }
                }
            }
        }
    }
}
