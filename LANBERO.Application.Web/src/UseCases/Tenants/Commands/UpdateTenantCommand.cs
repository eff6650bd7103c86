/*
 * Renames an existing tenant organisation and sets its external id. The handler loads the
 * UserOrganisation by the DTO's id and throws a validation error if none exists. It then applies
 * the name and external id and passes the update to Result.GetResult.For with the unit of work.
 * The validator requires the tenant, its id and an admin with a first name, last name and email.
 */
using FluentValidation;
using MediatR;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Exceptions;
using ValidationException = LANBERO.Application.Common.Exceptions.ValidationException;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Web.UseCases.Tenants.Specifications;
using LANBERO.Domain.ValueObjects;
using LANBERO.Domain.Web.Entities;
using LANBERO.Shared.DTOs.Tenants;
using LANBERO.Shared.DTOs.Users;

namespace LANBERO.Application.Web.UseCases.Tenants.Commands
{
    public class UpdateTenantCommand : IRequest
    {
        public required TenantDTO Tenant { get; set; }
        public class UpdateTenantCommandHandler(IUnitOfWork unitOfWork)
            : BaseRequestHandler<UpdateTenantCommand, UserOrganisation>(unitOfWork)
        {
            protected override async Task HandleRequest(UpdateTenantCommand request, CancellationToken cancellationToken)
            {
                var organisation = await repository.SingleAsync(new GetTenantSpecification(request.Tenant.Id));
                if (organisation == null)
                {
                    throw new ValidationException("No such tenant exists");
                }
                // A blank or whitespace Name falls back to the admin's names, so FirstName "First"
                // and LastName "Last" give "First Last's Organisation".
                organisation.SetName(!string.IsNullOrWhiteSpace(request.Tenant.Name) ? request.Tenant.Name : request.Tenant.Admin.FirstName + ' ' + request.Tenant.Admin.LastName + "'s" + " Organisation");
                // A null ExternalId is stored as an empty string rather than null.
                organisation.SetExternalId(request.Tenant.ExternalId ?? string.Empty);
                repository.Update(organisation);
                // The result is awaited but discarded, since this command returns nothing.
                await Result<Guid>.GetResult.For(unitOfWork, organisation.Id);
            }
        }
    }

    public class UpdateTenantCommandValidator : AbstractValidator<UpdateTenantCommand>
    {
        public UpdateTenantCommandValidator()
        {
            RuleFor(x => x.Tenant)
                .NotNull();

            RuleFor(x => x.Tenant.Id)
                .NotEmpty();

            RuleFor(x => x.Tenant.Admin)
                .NotNull();

            // Both name parts are required so the fallback name never has blank pieces; they are
            // read only when the admin is present, so a missing admin fails the rule above.
            RuleFor(x => x.Tenant.Admin.FirstName)
                .NotEmpty()
                .When(x => x.Tenant.Admin != null);

            RuleFor(x => x.Tenant.Admin.LastName)
                .NotEmpty()
                .When(x => x.Tenant.Admin != null);

            // Email is required as well, though this handler never reads it.
            RuleFor(x => x.Tenant.Admin.Email)
                .NotEmpty()
                .When(x => x.Tenant.Admin != null);
        }
    }
}
