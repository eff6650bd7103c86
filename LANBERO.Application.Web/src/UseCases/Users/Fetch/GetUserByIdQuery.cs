/*
 * Fetches one user of a given organisation, with the user's account, organisation and roles
 * loaded, and maps the entity to a UserDTO with AutoMapper.
 */
using AutoMapper;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Users.Specification;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Users;

namespace LANBERO.Application.Web.UseCases.Users.Fetch;

public class GetUserByIdQuery : OrganisationRequest, IRequest<UserDTO>
{
    public Guid UserId { get; set; }

    public class GetUserQueryHandler : BaseRequestHandler<GetUserByIdQuery, UserDTO, User>
    {
        private readonly IMapper mapper;

        public GetUserQueryHandler(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork)
        {
            this.mapper = mapper;
        }

        protected override async Task<UserDTO> HandleRequest(GetUserByIdQuery request, CancellationToken cancellationToken)
        {
            // OrgId must be set before this runs, because .Value on a null Guid? throws
            // InvalidOperationException. The criteria match on both the user id and the
            // organisation id.
            var user = await repository.SingleAsync(new UserWithUserAccountSpecification(request.UserId, request.OrgId!.Value));
            return mapper.Map<UserDTO>(user);
        }
    }
}
