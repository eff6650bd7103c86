using System.Security.Cryptography;

namespace Utilities;

public static class CodeGeneratorUtility
{
    private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private const string Digits = "0123456789";

    /// <summary>
    /// The prefix followed by length random characters: letters (upper case, or mixed case when
    /// upper is false) and, when numeric, digits, of which there are at least minDigits.
    /// </summary>
    public static string GetCode(string? prefix, int length, bool upper = true, int minDigits = 2, bool numeric = true)
    {
        var letters = upper ? Letters : Letters + Letters.ToLowerInvariant();
        var alphabet = numeric ? letters + Digits : letters;
        var code = new char[length];

        for (var i = 0; i < length; i++)
        {
            code[i] = alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)];
        }

        if (numeric)
        {
            // Digits are written over distinct random positions until enough of them stand.
            var positions = Enumerable.Range(0, length).OrderBy(_ => RandomNumberGenerator.GetInt32(int.MaxValue)).ToList();
            var digitCount = code.Count(char.IsDigit);
            foreach (var position in positions.Where(p => !char.IsDigit(code[p])).Take(Math.Max(0, Math.Min(minDigits, length) - digitCount)))
            {
                code[position] = Digits[RandomNumberGenerator.GetInt32(Digits.Length)];
            }
        }

        return (prefix ?? string.Empty) + new string(code);
    }
}
