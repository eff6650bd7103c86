using LANBERO.Application.Common.Specifications;
using LANBERO.Domain.Web.Entities;

namespace LANBERO.Application.Web.UseCases.Tenants.Specifications;

/// <summary>
/// One organisation with what its tenant view shows: the subscription's plan and the admins.
/// </summary>
public class GetTenantSpecification : BaseSpecification<UserOrganisation>
{
    public GetTenantSpecification(Guid id) : base(x => x.Id == id)
    {
        AddInclude("Subscription.Plan");
        AddInclude("Admins.Admin");
    }
}
