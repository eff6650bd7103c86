/*
 * Returns one tenant as a TenantDTO by loading the UserOrganisation through GetTenantSpecification
 * and mapping it; the validator rejects an empty tenant id.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Tenants.Specifications;
using LANBERO.Domain.Web.Entities;
using LANBERO.Shared.DTOs.Tenants;

namespace LANBERO.Application.Web.UseCases.Tenants.Queries
{
    public class GetTenantQuery : IRequest<TenantDTO>
    {
        /// <summary>
        /// The required keyword only forces the property to be set in the initializer; Guid.Empty
        /// can still be passed, and the validator catches it.
        /// </summary>
        public required Guid TenantId { get; set; }

        public class GetTenantQueryHandler(IUnitOfWork unitOfWork, IMapper mapper)
            : BaseRequestHandler<GetTenantQuery, TenantDTO, UserOrganisation>(unitOfWork)
        {
            private readonly IMapper mapper = mapper;
            protected override async Task<TenantDTO> HandleRequest(GetTenantQuery request, CancellationToken cancellationToken)
            {
                var tenant = await repository.SingleAsync(new GetTenantSpecification(request.TenantId));
                return mapper.Map<TenantDTO>(tenant);
            }
        }
    }

    public class GetTenantValidator : AbstractValidator<GetTenantQuery>
    {
        public GetTenantValidator()
        {
            // When TenantId is Guid.Empty, the message "Tenant Id required" replaces the default
            // error text.
            RuleFor(x => x.TenantId)
                .NotEmpty()
                .WithMessage("Tenant Id required");
        }
    }
}
