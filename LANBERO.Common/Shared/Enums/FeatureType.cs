using System.Globalization;
using System.Reflection;
using LANBERO.Shared.DTOs;

namespace LANBERO.Shared.Enums;

/// <summary>
/// A plan feature; its settings are the public settable properties declared on the concrete subtype.
/// </summary>
public abstract class FeatureType : CustomEnumeration, ICloneable
{
    protected FeatureType(int id, string name) : base(id, name)
    {
    }

    /// <summary>
    /// Values are formatted with the invariant culture, so 1.5 stays "1.5" in any locale; a null
    /// value becomes an empty string.
    /// </summary>
    public IList<KeyValuePair<string, string>> GetKeyValuePairs() =>
        GetSettings()
            .Select(p => new KeyValuePair<string, string>(p.Name,
                Convert.ToString(p.GetValue(this), CultureInfo.InvariantCulture) ?? string.Empty))
            .ToList();

    public void LoadProperty(string key, string value)
    {
        // Keys match property names exactly and case-sensitively; an unknown key changes nothing.
        var property = GetSettings().FirstOrDefault(p => p.Name == key);
        if (property is null)
        {
            return;
        }

        var targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        // Strings are stored as given; a blank value for any other type is stored as null; enums
        // parse ignoring case; an unparseable value throws.
        object? converted = targetType == typeof(string) ? value
            : string.IsNullOrWhiteSpace(value) ? null
            : targetType.IsEnum ? Enum.Parse(targetType, value, true)
            : Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);

        property.SetValue(this, converted);
    }

    /// <summary>
    /// Shallow copy: reference-typed settings are shared between the original and the clone.
    /// </summary>
    public object Clone() => MemberwiseClone();

    /// <summary>
    /// Description joins the settings in declaration order, e.g. "Limit: 5, Unit: Day".
    /// </summary>
    public PricingFeatureResponse GetDisplay(int id) => new()
    {
        Id = id,
        Name = Name,
        Description = string.Join(", ", GetKeyValuePairs().Select(p => $"{p.Key}: {p.Value}"))
    };

    /// <summary>
    /// Only readable, publicly settable, non-indexed properties declared on the concrete type
    /// count, so the inherited Id and Name are never settings.
    /// </summary>
    private IEnumerable<PropertyInfo> GetSettings() =>
        GetType()
            .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(p => p.CanRead && p.GetSetMethod() is not null && p.GetIndexParameters().Length == 0);
}
