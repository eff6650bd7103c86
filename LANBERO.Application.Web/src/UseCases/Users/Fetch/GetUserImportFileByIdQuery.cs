/*
 * Fetches one UserImportFile by id through UserImportFileSpecification and the inherited
 * repository. The result is passed to Guard.Against.Null before it is returned. The query carries
 * no organisation id, so the lookup is not scoped to an organisation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LANBERO.Application.Web.UseCases.Users.Specification;
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Domain.Guards;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Application.Web.UseCases.Users.Fetch;

public class GetUserImportFileByIdQuery : IRequest<UserImportFile>
{
    public required Guid Id { get; set; }

    public class GetUserImportFileByIdQueryHandler : BaseRequestHandler<GetUserImportFileByIdQuery, UserImportFile, UserImportFile>
    {
        public GetUserImportFileByIdQueryHandler(IUnitOfWork unitOfWork) : 
            base(unitOfWork) 
        {}

        protected override async Task<UserImportFile> HandleRequest(GetUserImportFileByIdQuery request, 
            CancellationToken cancellationToken)
        {
            var value = await repository
                .SingleAsync(new UserImportFileSpecification(request.Id));
            
            Guard.Against.Null(value);
            
            return value;
        }
    }
}
