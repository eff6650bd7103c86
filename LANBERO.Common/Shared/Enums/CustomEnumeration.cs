using System.Reflection;

namespace LANBERO.Shared.Enums;

/// <summary>
/// A class-based enumeration whose values are the public static fields of the type and its subtypes.
/// </summary>
public abstract class CustomEnumeration
{
    protected CustomEnumeration(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public int Id { get; private set; }

    public string Name { get; private set; }

    public override string ToString() => Name;

    /// <summary>
    /// Every value declared on T or on a type deriving from T in T's assembly; cloneable values are
    /// returned as copies so callers can change them without touching the shared instances.
    /// </summary>
    public static IEnumerable<T> GetAll<T>() where T : CustomEnumeration
    {
        var baseType = typeof(T);

        return baseType.Assembly.GetTypes()
            .Where(t => baseType.IsAssignableFrom(t) && !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
            .Where(f => baseType.IsAssignableFrom(f.FieldType))
            .Select(f => f.GetValue(null))
            .OfType<T>()
            .Distinct()
            .OrderBy(v => v.Id)
            .Select(v => v is ICloneable cloneable ? (T)cloneable.Clone() : v)
            .ToList();
    }

    public static T? FromDisplayName<T>(string displayName) where T : CustomEnumeration =>
        GetAll<T>().FirstOrDefault(v => string.Equals(v.Name, displayName, StringComparison.OrdinalIgnoreCase));

    public static T FromValue<T>(int value) where T : CustomEnumeration =>
        GetAll<T>().FirstOrDefault(v => v.Id == value)
        ?? throw new InvalidOperationException($"'{value}' is not a valid value of {typeof(T).Name}.");
}
