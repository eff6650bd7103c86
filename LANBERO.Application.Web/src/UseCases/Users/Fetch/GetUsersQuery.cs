/*
 * Returns one page of an organisation's users as UserDTOs. The handler builds a UserSpecification
 * from an organisation-id predicate plus the request's Filter. AutoMapper's ProjectTo maps within
 * the query, and PaginatedListAsync applies the page number and size.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using LANBERO.Application.Web.UseCases.Users.Specification;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs.Users;
using LANBERO.Shared.Models;

namespace LANBERO.Application.Web.UseCases.Users.Fetch;

public class GetUsersQuery : PaginatedRequest, IRequest<PaginatedList<UserDTO>>
{
    public Guid OrganisationId { get; set; }
    
    public class GetUsersHandler : IRequestHandler<GetUsersQuery, PaginatedList<UserDTO>>
    {
        private readonly IMapper mapper;
        private readonly IRepository<User> repository;
            
        public GetUsersHandler(IUnitOfWork unitOfWork, IMapper mapper)
        {
            // Only unitOfWork is null-checked, since its repository is taken here. The mapper is
            // stored as given.
            if (unitOfWork == null)
            {
                throw new ArgumentNullException(nameof(unitOfWork));
            }

            this.mapper = mapper;
                
            repository = unitOfWork.GetRepository<User>(false);
        }
            
        public async Task<PaginatedList<UserDTO>> Handle(GetUsersQuery request, CancellationToken cancellationToken)
        {
            // Users match only when their organisation's id equals OrganisationId, so the default
            // Guid.Empty selects no organisation's users.
            return await repository
                .GetQuery(new UserSpecification(x => x.Organisation.Id == request.OrganisationId, 
                    request.Filter))
                .ProjectTo<UserDTO>(mapper.ConfigurationProvider)
                .PaginatedListAsync(request.PageNumber, request.PageSize);
        }
    }
}
