namespace LANBERO.Shared.DTOs.Clients;

/// <summary>
/// ParentOrganisationAdminId holds the Id of the client's single Admins entry.
/// </summary>
public class ClientDTO
{
    public Guid Id { get; set; }
    public string OrganisationName { get; set; } = string.Empty;
    public Guid ParentOrganisationAdminId { get; set; }
}
