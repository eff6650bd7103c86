namespace LANBERO.Shared.DTOs.Users;

/// <summary>
/// Roles holds role names such as "Admin" or "Subscriber" and may be null.
/// </summary>
public class UserDTO
{
    public Guid Id { get; set; }
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public bool AccountLocked { get; set; }
    public bool EmailVerified { get; set; }
    public IEnumerable<string>? Roles { get; set; }
}
