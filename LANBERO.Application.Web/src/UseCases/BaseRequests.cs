/*
 * Base types for incoming requests. Organisation-scoped requests carry a nullable OrgId. Paginated
 * requests add PageNumber, PageSize and Filter, which default to page 1, ten items and an empty
 * filter. Patch requests wrap a JsonPatchDocument for a class type that has a parameterless
 * constructor.
 */
using System.ComponentModel.DataAnnotations;
using FluentValidation;
using Microsoft.AspNetCore.JsonPatch;
using LANBERO.Application.Common.Exceptions;

namespace LANBERO.Application.Web.UseCases;

public abstract class OrganisationRequest
{
    public Guid? OrgId { get; set; }
}
/// <summary>
/// Derived validators inherit both rules, so a request with PageNumber 0 or PageSize 0 fails, while
/// the defaults of 1 and 10 pass.
/// </summary>
public abstract class PaginatedRequestValidation<T> : AbstractValidator<T>
    where T : PaginatedRequest
{
    public PaginatedRequestValidation()
    {
        RuleFor(x => x.PageNumber)
            .GreaterThanOrEqualTo(1)
            .WithMessage($"PageNumber at least greater than or equal to 1.");

        RuleFor(x => x.PageSize)
            .GreaterThanOrEqualTo(1)
            .WithMessage($"PageSize at least greater than or equal to 1.");
    }
}
public abstract class PaginatedRequest : OrganisationRequest
{
    public int PageNumber { get; init; } = 1;
    public int PageSize { get; init; } = 10;
    public string Filter { get; set; } = string.Empty;
}

public abstract class PatchRequest<T> : OrganisationRequest
    where T : class, new()
{
    /// <summary>
    /// The constructor sets PatchDocument, but because of the required modifier, callers using
    /// object-initializer syntax must still assign it.
    /// </summary>
    protected PatchRequest(JsonPatchDocument<T> patchDocument)
    {
        PatchDocument = patchDocument;
    }

    public required JsonPatchDocument<T> PatchDocument { get; set; }
}

/// <summary>
/// A paginated request that is itself the MediatR request for its response.
/// </summary>
public abstract class PaginatedRequest<TResponse> : PaginatedRequest, IRequest<TResponse>
{
}
