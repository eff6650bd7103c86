namespace LANBERO.Shared.Enums;

/// <summary>
/// The kind of organisation; Client is the zero value, so a request that does not set it makes a client.
/// </summary>
public enum OrganisationTypeId
{
    Client,
    Admin,
    SubAdmin
}
