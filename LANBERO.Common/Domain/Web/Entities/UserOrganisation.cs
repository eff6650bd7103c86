/*
 * An organisation that may have a parent organisation and its own client organisations, plus a
 * subscription, users and admins. Each setter changes one field. SetAdminUser wraps a user in an
 * OrganisationAdmin row that links back to this organisation.
 */
using LANBERO.Domain.Common;
using LANBERO.Domain.Web.Entities.SubscriptionAggregate;
using LANBERO.Domain.Web.Entities.UserAggregate;
using LANBERO.Shared.Enums;

namespace LANBERO.Domain.Web.Entities;

/// <summary>
/// An organisation (tenant or client) with its users, admins, subscription and client organisations.
/// </summary>
public class UserOrganisation : DomainEntity
{
    private UserOrganisation()
    {
    }

    /// <summary>
    /// The given list becomes the Users collection itself, not a copy, so later adds through either
    /// reference show in both, including the one made by the User constructor.
    /// </summary>
    public UserOrganisation(string name, List<User> users)
    {
        Name = name;
        Users = users;
    }

    public string? Name { get; private set; }

    public string? ExternalUserId { get; private set; }

    public string? WebHookApiKey { get; private set; }

    /// <summary>Not stored.</summary>
    public string? Location { get; private set; }

    public OrganisationTypeId OrganisationType { get; private set; }

    public UserOrganisation? ParentOrganisation { get; private set; }

    public Subscription? Subscription { get; private set; }

    public List<User> Users { get; private set; } = new();

    public List<OrganisationAdmin> Admins { get; private set; } = new();

    public List<UserOrganisation> Clients { get; private set; } = new();

    public void SetName(string name) => Name = name;

    public void SetExternalId(string externalId) => ExternalUserId = externalId;

    public void SetApiKey(string apiKey) => WebHookApiKey = apiKey;

    public void SetOrganisationType(OrganisationTypeId organisationType) => OrganisationType = organisationType;

    public void SetParentOrganisation(UserOrganisation? parentOrganisation) => ParentOrganisation = parentOrganisation;

    /// <summary>
    /// Each call adds a new row; calling it twice for the same user gives two admin rows.
    /// </summary>
    public void SetAdminUser(User user) => Admins.Add(new OrganisationAdmin(user, this));
}
