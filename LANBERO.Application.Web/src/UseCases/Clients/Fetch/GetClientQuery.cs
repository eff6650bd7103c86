/*
 * Looks up one client organisation by id and returns it as a ClientDTO. The handler queries the
 * base repository with GetClientsSpecification, so the parent organisation and admins come loaded.
 * It throws NotFoundException when nothing matches and otherwise maps the entity with AutoMapper.
 */
using AutoMapper;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Clients.Specification;
using LANBERO.Domain.Web.Entities;
using LANBERO.Shared.DTOs.Clients;

namespace LANBERO.Application.Web.UseCases.Clients.Fetch
{
    public class GetClientQuery : IRequest<ClientDTO>
    {
        public Guid ClientId { get; set; }
        public class GetClientHandler : BaseRequestHandler<GetClientQuery, ClientDTO, UserOrganisation>
        {
            private readonly IMapper mapper;

            public GetClientHandler(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork)
            {
                this.mapper = mapper;
            }
            protected async override Task<ClientDTO> HandleRequest(GetClientQuery request, CancellationToken cancellationToken)
            {
                // The predicate form of the specification still adds the ParentOrganisation and
                // Admins includes, so the mapper sees those navigations filled.
                var client = await repository.SingleAsync(new GetClientsSpecification (x => x.Id == request.ClientId));

                if (client == null)
                {
                    throw new NotFoundException();
                }

                return mapper.Map<ClientDTO>(client);

            }
        }
    }
}
