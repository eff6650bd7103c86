using LANBERO.Domain.Common;

namespace LANBERO.Domain.Web.Entities;

/// <summary>
/// One setting value: SettingId names the group, Key the property within it.
/// </summary>
public class SiteSettings : IntegrationEntity
{
    private SiteSettings()
    {
    }

    public SiteSettings(string settingId, string key, string value)
    {
        SettingId = settingId;
        Key = key;
        Value = value;
    }

    public string SettingId { get; private set; } = string.Empty;

    public string Key { get; private set; } = string.Empty;

    public string Value { get; private set; } = string.Empty;
}
