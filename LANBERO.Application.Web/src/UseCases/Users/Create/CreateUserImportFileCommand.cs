/*
 * Records a user import file for an organisation. The handler loads the organisation by OrgId and
 * creates a UserImportFile from the file location. It links the file to the organisation, attaches
 * a UserFileImportCreatedEvent and adds the file through the inherited repository before calling
 * ResultExtensions.For with the unit of work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LANBERO.Application.Web.UseCases.Users.Specification;
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.Common.Validators;
using LANBERO.Domain.Guards;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;

namespace LANBERO.Application.Web.UseCases.Users.Create;

public class CreateUserImportFileCommand : OrganisationRequest, IRequest
{
    public required string FileLocation { get; set; }

    public class CreateUserImportFileCommandHandler : BaseRequestHandler<CreateUserImportFileCommand, UserImportFile>
    {
        public CreateUserImportFileCommandHandler(IUnitOfWork unitOfWork) : 
            base(unitOfWork)
        {}

        protected override async Task HandleRequest(CreateUserImportFileCommand request, CancellationToken cancellationToken)
        {
            // The organisation is read through a separate UserOrganisation repository from the
            // same unit of work.
            var org = await unitOfWork
                .GetRepository<UserOrganisation>(false)
                .SingleAsync(x => x.Id == request.OrgId);
            
            Guard.Against.Null(org);
            
            // create
            var entity = UserImportFile.Create(request.FileLocation);
            // The organisation is set before the event is attached, so the event's entity already
            // points to it.
            entity.SetOrganisation(org);
            entity.AddDomainEvent(new UserFileImportCreatedEvent(entity));
            await repository.Add(entity);
            
            await ResultExtensions.For(Result.GetResult, unitOfWork);
        }
    }
}
