/*
 * Makes one user an admin of one organisation; UserOrganisation.SetAdminUser builds these rows and
 * adds each to that organisation's Admins list.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.UserAggregate;

namespace LANBERO.Domain.Web.Entities;

public class OrganisationAdmin : IntegrationEntity
{
    private OrganisationAdmin()
    {
    }

    public OrganisationAdmin(User admin, UserOrganisation userOrganisation)
    {
        Admin = admin;
        UserOrganisation = userOrganisation;
    }

    public User Admin { get; private set; }

    public UserOrganisation UserOrganisation { get; private set; }
}
