/*
 * Returns one page of client organisations as ClientDTOs. The handler builds a query from
 * GetClientsSpecification using OrganisatonId and lets AutoMapper project it to ClientDTO inside
 * the query. It then pages the result by the request's PageNumber and PageSize.
 */
using AutoMapper.QueryableExtensions;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Domain.Web.Entities;
using LANBERO.Application.Web.UseCases.Clients.Specification;
using LANBERO.Shared.DTOs.Clients;
using LANBERO.Shared.Models;
using AutoMapper;

namespace LANBERO.Application.Web.UseCases.Clients.Fetch;

public class GetClients: PaginatedRequest, IRequest<PaginatedList<ClientDTO>>
{
    public Guid OrganisatonId { get; set; }
    
    public class GetClientsHandler : IRequestHandler<GetClients, PaginatedList<ClientDTO>>
    {
        private readonly IMapper mapper;
        private readonly IRepository<UserOrganisation> repository;

        public GetClientsHandler(IUnitOfWork unitOfWork, IMapper mapper)
        {
            // A missing unit of work fails when the handler is constructed rather than on the
            // first request.
            if (unitOfWork is null)
            {
                throw new ArgumentNullException(nameof(unitOfWork));
            }
            this.mapper = mapper;
            repository = unitOfWork.GetRepository<UserOrganisation>(false);
        }
        public async Task<PaginatedList<ClientDTO>> Handle(GetClients request, CancellationToken cancellationToken)
        {
            // ProjectTo makes the mapping part of the query, so entities are not loaded and then
            // mapped in memory.
            return await repository.GetQuery(new GetClientsSpecification(request.OrganisatonId))
                .ProjectTo<ClientDTO>(mapper.ConfigurationProvider)
                .PaginatedListAsync(request.PageNumber, request.PageSize);
        }
    }
}
