using LANBERO.Domain.Common;

namespace LANBERO.Domain.Events;

/// <summary>
/// Published to gather the extra claims of a user's token; the handler sets them on the claims object.
/// </summary>
public class BuildClaimsEvent : DomainEvent
{
    public BuildClaimsEvent(AuthenticationClaims authenticationClaims)
    {
        AuthenticationClaims = authenticationClaims;
    }

    public AuthenticationClaims AuthenticationClaims { get; }
}

public class AuthenticationClaims
{
    private readonly List<(string Type, string Value)> claims = new();

    public AuthenticationClaims(Guid userId, Guid? organisationId)
    {
        UserId = userId;
        OrganisationId = organisationId;
    }

    public Guid UserId { get; }

    public Guid? OrganisationId { get; }

    public IReadOnlyList<(string Type, string Value)> Claims => claims;

    public void SetClaims((string Type, string Value)[] values)
    {
        claims.Clear();
        claims.AddRange(values);
    }
}
