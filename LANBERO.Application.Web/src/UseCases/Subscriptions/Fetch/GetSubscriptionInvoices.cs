/*
 * Lists the invoices of one organisation, but only when the given user belongs to it. The handler
 * builds a specification with that filter, loads PlanHistory without change tracking, orders the
 * invoices newest first and projects them to InvoiceResponse.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using MediatR;
using System.Linq.Expressions;
using LANBERO.Application.Common;
using LANBERO.Application.Common.Extensions;
using LANBERO.Application.Common.Requests;
using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.DTOs;
using LANBERO.Shared.Models;

namespace LANBERO.Application.Web.UseCases.Subscriptions.Fetch
{
    public class GetSubscriptionInvoices : OrganisationRequest, IRequest<PaginatedList<InvoiceResponse>>
    {
        public Guid UserId { get; set; }
        public class GetSubscriptionInvoicesHandler(IUnitOfWork unitOfWork, IMapper mapper)
            : RequestHandler<GetSubscriptionInvoices, Invoice, PaginatedList<InvoiceResponse>>(unitOfWork)
        {
            private readonly IMapper mapper = mapper;

            protected override async Task<PaginatedList<InvoiceResponse>> HandleRequest(GetSubscriptionInvoices request, CancellationToken cancellationToken)
            {
                // Both conditions must hold: an invoice matches only if its organisation is
                // request.OrgId and that organisation's users include UserId, so a user outside
                // the organisation gets an empty list.
                var specification = new GenericSpecification<Invoice>(predicate: x => x.Organisation.Id == request.OrgId && x.Organisation.Users.Any(x => x.Id == request.UserId));
                specification.AddIncludes(nameof(Invoice.PlanHistory))
                .SetNoTracking()
                .AddOrderByDesc(x => x.CreatedOn);
                // The page number and size are fixed at 1 and 24, so this always returns the first
                // page of at most 24 invoices; no paging input is read.
                return await repository.GetQuery(specification).ProjectTo<InvoiceResponse>(mapper.ConfigurationProvider).PaginatedListAsync(1, 24);
            }
        }
    }
}
