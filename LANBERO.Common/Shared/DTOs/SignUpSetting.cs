namespace LANBERO.Shared.DTOs;

/// <summary>
/// Sign-up settings, filled property by property from the "SignUpSetting" site settings rows.
/// </summary>
public class SignUpSetting
{
    public string? SignUpView { get; set; }
}
