/*
 * Returns one page of all plans as PlanDTO, with no filter on visibility or price. The handler
 * builds an include-only specification, gets a queryable from the repository, projects it to
 * PlanDTO through AutoMapper's configuration and pages it by the request's page number and size.
 * The file also holds the paging validator for this query and the Id validator for GetPlanQuery.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using FluentValidation;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.PlanAggregate;
using LANBERO.Shared.DTOs.Plans;
using LANBERO.Shared.Models;
using MediatR;

namespace LANBERO.Application.Web.UseCases.Plans.Fetch
{
    public class GetPlansQuery : PaginatedRequest<PaginatedList<PlanDTO>>
    {
        public class GetPlansHandler : IRequestHandler<GetPlansQuery, PaginatedList<PlanDTO>>
        {
            private readonly IRepository<Plan> repository;
            private readonly IMapper mapper;

            public GetPlansHandler(IUnitOfWork unitOfWork, IMapper mapper)
            {
                repository = unitOfWork.GetRepository<Plan>();
                this.mapper = mapper;
            }

            public async Task<PaginatedList<PlanDTO>> Handle(GetPlansQuery request, CancellationToken cancellationToken)
            {
                var baseSpecification = GenericSpecification<Plan>.Build()                                    
                                    .AddIncludes(nameof(Plan.PlanFeatures) + "." + nameof(PlanFeature.FeatureType));

                // ProjectTo keeps the result an IQueryable, so the PlanDTO projection and the
                // paging that follows are applied to the query rather than to loaded entities.
                IQueryable<PlanDTO> projections = repository.GetQuery(baseSpecification).ProjectTo<PlanDTO>(mapper.ConfigurationProvider);
                return await projections.PaginatedListAsync(request.PageNumber, request.PageSize);
            }
        }

        public class GetPlansValidation : PaginatedRequestValidation<GetPlansQuery>
        {
            /// <summary>
            /// Adds no rules of its own; every check comes from PaginatedRequestValidation.
            /// </summary>
            public GetPlansValidation() { }
        }
    }

    public class GetPlanValidation : AbstractValidator<GetPlanQuery>
    {
        public GetPlanValidation()
        {
            // For a Guid, NotEmpty rejects Guid.Empty.
            RuleFor(x => x.PlanId)
                .NotEmpty();
        }
    }

}
