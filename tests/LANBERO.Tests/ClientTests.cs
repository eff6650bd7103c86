/*
 * Covers client organisations created under a signed-up parent, paged reads of a parent's clients,
 * and tenant reads and updates. The private helpers chain together: SignUp creates the parent
 * organisation Acme and returns its user and organisation ids, NewClient builds an AddClient for
 * that pair, and Add sends it. Tests read stored rows back through host.With to check what was
 * persisted. The refusal tests end by counting organisations to show that nothing was left behind.
 */
using LANBERO.Application.Common.Exceptions;
using LANBERO.Application.Common.Specifications;
using LANBERO.Application.Web.UseCases.Clients.Create;
using LANBERO.Application.Web.UseCases.Clients.Fetch;
using LANBERO.Application.Web.UseCases.Tenants.Commands;
using LANBERO.Application.Web.UseCases.Tenants.Queries;
using LANBERO.Domain.Web.Entities;
using LANBERO.Shared.DTOs.Clients;
using LANBERO.Shared.DTOs.Tenants;
using LANBERO.Shared.Enums;

namespace LANBERO.Tests;

/// <summary>
/// Clients and tenants, with the parent organisation and its admin made by a sign-up.
/// </summary>
public class ClientTests : IDisposable
{
    private readonly TestHost host = new();

    public void Dispose() => host.Dispose();

    /// <summary>
    /// Returning the ids as a pair lets a test pass a parent to NewClient, or swap in another
    /// organisation id to nest a client one level deeper.
    /// </summary>
    private async Task<(Guid UserId, Guid OrgId)> SignUp()
    {
        var user = (await host.LoadUser(await host.SignUp(organisationName: "Acme")))!;
        return (user.Id, user.Organisation.Id);
    }

    private static AddClient NewClient((Guid UserId, Guid OrgId) parent, string name) => new()
    {
        OrgId = parent.OrgId, UserId = parent.UserId, OrganisationName = name,
        ContactFirstName = "Bo", ContactLastName = "Ng", ContactEmail = name + "@example.com"
    };

    private Task<ClientDTO> Add((Guid UserId, Guid OrgId) parent, string name = "Beta") => host.Send(NewClient(parent, name));

    [Fact]
    public async Task Adding_a_client_creates_it_under_its_parent_with_an_admin_account_and_api_key()
    {
        var parent = await SignUp();

        var client = await Add(parent);

        // Includes are named by navigation path. "Admins.Admin.UserAccount" loads each admin
        // entry, its user and that user's account in one query.
        var stored = (await host.With(uow => uow.GetRepository<UserOrganisation>().SingleAsync(new GenericSpecification<UserOrganisation>(x => x.Id == client.Id)
            .AddIncludes("ParentOrganisation", "Admins.Admin.UserAccount"))))!;
        Assert.Equal("Beta", client.OrganisationName);
        Assert.Equal(parent.OrgId, stored.ParentOrganisation!.Id);
        Assert.Equal(OrganisationTypeId.Client, stored.OrganisationType);
        // The webhook API key is expected to be exactly 240 characters long.
        Assert.Equal(240, stored.WebHookApiKey!.Length);
        var admin = Assert.Single(stored.Admins);
        Assert.Equal(admin.Id, client.ParentOrganisationAdminId);
        Assert.Equal("Beta@example.com", admin.Admin.EmailAddress.Address);
        // The activation code of a new client admin starts with REG.
        Assert.StartsWith("REG", admin.Admin.UserAccount!.ActivationCode);
        Assert.NotEmpty(admin.Admin.UserAccount.Password);
    }

    [Fact]
    public async Task A_client_is_read_alone_and_in_a_page_of_its_parents_clients()
    {
        var parent = await SignUp();
        var beta = await Add(parent);
        var gamma = await Add(parent, "Gamma");
        // Delta is added under Beta, not under the parent, so it must not be counted among the
        // parent's clients.
        await Add((parent.UserId, beta.Id), "Delta");

        var read = await host.Send(new GetClientQuery { ClientId = beta.Id });
        // With PageSize 1 and PageNumber 2, one item comes back and TotalCount is 2: Beta and
        // Gamma are counted, Delta is not. The item's id is checked against both because the test
        // does not fix the order.
        var page = await host.Send(new GetClients { OrganisatonId = parent.OrgId, PageSize = 1, PageNumber = 2 });

        Assert.Equal(("Beta", beta.ParentOrganisationAdminId), (read.OrganisationName, read.ParentOrganisationAdminId));
        Assert.Equal(2, page.TotalCount);
        var item = Assert.Single(page.Items);
        Assert.Contains(item.Id, new[] { beta.Id, gamma.Id });
        Assert.NotEqual(Guid.Empty, item.ParentOrganisationAdminId);
    }

    [Fact]
    public async Task A_tenant_is_read_with_its_plan_and_admin_and_its_name_and_external_id_change()
    {
        await host.AddPlan("Free", 0, 0);
        var (userId, orgId) = await SignUp();

        var tenant = await host.Send(new GetTenantQuery { TenantId = orgId });
        // The plan name, EUR and Monthly come from the Free subscription that sign-up created,
        // because Free was added first.
        Assert.Equal(("Acme", "Free", "EUR", BillingCycle.Monthly), (tenant.Name, tenant.PlanName, tenant.Currency, tenant.BillingCycle));
        Assert.Equal((userId, "ann@example.com"), (tenant.Admin!.Id, tenant.Admin.Email));

        // The DTO that was read is edited and sent back whole, so every field not changed here
        // keeps the value it was read with.
        tenant.Name = "Acme Ltd";
        tenant.ExternalId = "ext-1";
        await host.Send(new UpdateTenantCommand { Tenant = tenant });

        var changed = await host.Send(new GetTenantQuery { TenantId = orgId });
        Assert.Equal(("Acme Ltd", "ext-1"), (changed.Name, changed.ExternalId));
    }

    [Fact]
    public async Task A_tenant_given_a_blank_name_is_named_after_its_admin()
    {
        var (_, orgId) = await SignUp();
        var tenant = await host.Send(new GetTenantQuery { TenantId = orgId });
        // A whitespace-only name counts as blank and is replaced by the admin-based name "Ann
        // Lee's Organisation".
        tenant.Name = " ";

        await host.Send(new UpdateTenantCommand { Tenant = tenant });

        Assert.Equal("Ann Lee's Organisation", (await host.Send(new GetTenantQuery { TenantId = orgId })).Name);
    }

    [Fact]
    public async Task Unknown_client_and_tenant_ids_are_refused()
    {
        await Assert.ThrowsAsync<NotFoundException>(() => host.Send(new GetClientQuery { ClientId = Guid.NewGuid() }));
        // An unknown parent raises NotFoundException. The count that follows shows that no
        // organisation row was stored by the attempt.
        await Assert.ThrowsAsync<NotFoundException>(() => Add((Guid.NewGuid(), Guid.NewGuid()), "Orphan"));
        Assert.Equal(0, await host.With(uow => uow.GetRepository<UserOrganisation>().Count()));
        // An unknown tenant on update is reported as a ValidationException with this message, not
        // as a NotFoundException like the client cases.
        var error = await Assert.ThrowsAsync<Application.Common.Exceptions.ValidationException>(() => host.Send(new UpdateTenantCommand
        {
            Tenant = new TenantDTO { Id = Guid.NewGuid(), Admin = new() { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com" } }
        }));
        Assert.Equal("No such tenant exists", error.Message);
    }

    [Fact]
    public async Task Client_and_tenant_validators_refuse_bad_requests()
    {
        var parent = await SignUp();
        // Admin is not an accepted organisation type for a client, so the validator names
        // OrganisationType.
        var admin = NewClient(parent, "Root");
        admin.OrganisationType = OrganisationTypeId.Admin;

        await TestHost.AssertRefused(() => host.Send(admin), nameof(AddClient.OrganisationType));
        // A query with no ClientId leaves it as Guid.Empty, which is refused in the same way as
        // the explicit Guid.Empty tenant id below.
        await TestHost.AssertRefused(() => host.Send(new GetClientQuery()), nameof(GetClientQuery.ClientId));
        await TestHost.AssertRefused(() => host.Send(new GetTenantQuery { TenantId = Guid.Empty }), nameof(GetTenantQuery.TenantId));
        // Errors from nested validators are named by their full property path, here
        // "Tenant.Admin.FirstName".
        await TestHost.AssertRefused(() => host.Send(new UpdateTenantCommand
        {
            Tenant = new TenantDTO { Id = parent.OrgId, Admin = new() { FirstName = "", LastName = "Lee", Email = "ann@example.com" } }
        }), "Tenant.Admin.FirstName");
        // Only the signed-up parent remains, so the refused AddClient stored nothing.
        Assert.Equal(1, await host.With(uow => uow.GetRepository<UserOrganisation>().Count()));
    }
}
