/*
 * Creates a client organisation beneath an existing one, together with its first admin user and
 * that user's account. The handler finds the parent by OrgId, then builds the organisation with
 * its type, parent and a generated API key. It checks the contact email and attaches a user whose
 * account holds a "REG" code and a BCrypt hash of a generated password. A ClientCreatedEvent is
 * recorded on the organisation before it is added and the unit of work is committed, and the
 * organisation is then mapped to ClientDTO.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using LANBERO.Domain.Common;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Domain.Web.Events;
using LANBERO.Shared.DTOs.Clients;
using LANBERO.Shared.Enums;
using Utilities;
using LANBERO.Domain.Web.Entities.RoleAggregate;
using Result = LANBERO.Domain.ValueObjects.Result;
namespace LANBERO.Application.Web.UseCases.Clients.Create;

public class AddClient : OrganisationRequest, IRequest<ClientDTO>
{
    public required string OrganisationName { get; set; }
    public required string ContactFirstName { get; set; }
    public required string ContactLastName { get; set; }
    public required string ContactEmail { get; set; }
    public OrganisationTypeId OrganisationType { get; set; }
    public Guid UserId { get; set; }
    
    public class AddClientHandler : IRequestHandler<AddClient, ClientDTO>
    {
        private readonly IRepository<UserOrganisation> repository;
        private readonly IUnitOfWork unitOfWork;
        private readonly IMapper mapper;
        
        public AddClientHandler(IUnitOfWork unitOfWork, IMapper mapper)
        {
            this.unitOfWork = unitOfWork;
            this.mapper = mapper;
            repository = unitOfWork.GetRepository<UserOrganisation>(false);
        }

        public async Task<ClientDTO> Handle(AddClient request, CancellationToken cancellationToken)
        {
            // An unknown OrgId is refused before anything is built, so nothing is created for it.
            var parentOrganisation = await repository.SingleAsync(x => x.Id == request.OrgId) ?? throw new NotFoundException();
            // The organisation starts with no users. The admin is linked afterwards through both
            // the User constructor and SetAdminUser.
            var clientOrganisation = new UserOrganisation(request.OrganisationName, new List<User>());
            clientOrganisation.SetOrganisationType(request.OrganisationType);
            clientOrganisation.SetParentOrganisation(parentOrganisation);
            clientOrganisation.SetApiKey(CodeGeneratorUtility.GetCode(null,240, true, 3));
            // A malformed contact email is refused before the admin user is built.
            var emailAddress = EmailAddress.Create(request.ContactEmail);
            if (!emailAddress.IsSuccess) throw new Application.Common.Exceptions.ValidationException(emailAddress.Error!);
            var user = new User(request.ContactFirstName, request.ContactLastName, emailAddress.Value, clientOrganisation);
            clientOrganisation.SetAdminUser(user);
            var password = PasswordUtility.GetSecurePasswordCode();
            var hashedPassword =PasswordUtility.BCryptHashPassword(password);
            var account = new UserAccount(CodeGeneratorUtility.GetCode("REG", 12, true, 3), hashedPassword);
            user.AddUserAccount(account);
            // The event is attached before the add and the commit, so it is on the entity when it
            // is persisted.
            clientOrganisation.AddDomainEvent(new ClientCreatedEvent(clientOrganisation));
            await repository.Add(clientOrganisation);
            await Result.GetResult.For(unitOfWork);
            return mapper.Map<ClientDTO>(clientOrganisation);
        }
    }
}

public class AddClientValidation : AbstractValidator<AddClient>
{
    public AddClientValidation()
    {
        // Each text field must be non-empty and at most 150 characters.
        RuleFor(x => x.ContactEmail).NotEmpty().MaximumLength(150);
        RuleFor(x => x.ContactFirstName).NotEmpty().MaximumLength(150);
        RuleFor(x => x.ContactLastName).NotEmpty().MaximumLength(150);
        RuleFor(x => x.OrganisationName).NotEmpty().MaximumLength(150);
        // Only non-admin organisation types can be created as clients here.
        RuleFor(x => x.OrganisationType).NotEqual(OrganisationTypeId.Admin).NotEqual(OrganisationTypeId.SubAdmin);
        RuleFor(x => x.UserId).NotEmpty();
        RuleFor(x => x.OrgId).NotEmpty();
        
    }
}
