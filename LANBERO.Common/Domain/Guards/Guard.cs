using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace LANBERO.Domain.Guards;

public static class Guard
{
    public static GuardClause Against { get; } = new();
}

public sealed class GuardClause
{
    /// <summary>
    /// Throws ArgumentNullException when input is null, and returns it otherwise.
    /// </summary>
    public T Null<T>([NotNull] T? input, string? message = null, [CallerArgumentExpression(nameof(input))] string? parameterName = null)
    {
        if (input is null)
        {
            throw new ArgumentNullException(parameterName, message ?? $"{parameterName} is required.");
        }

        return input;
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when input is earlier than comparand.
    /// </summary>
    public DateTimeOffset LessThan(DateTimeOffset input, DateTimeOffset comparand, string? message = null,
        [CallerArgumentExpression(nameof(input))] string? parameterName = null)
    {
        if (input < comparand)
        {
            throw new ArgumentOutOfRangeException(parameterName, message ?? $"{parameterName} is earlier than {comparand}.");
        }

        return input;
    }
}
