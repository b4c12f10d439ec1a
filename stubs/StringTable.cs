using System.Globalization;

/// <summary>
/// Stand-in for the string decoding of the original build, whose strings stay hidden: it decodes
/// nothing and holds no text. Each id becomes an underscore and its digits, which keeps it a valid
/// XML name, header token and file-name part.
/// </summary>
internal static class StringTable
{
    public static string cq(int id)
    {
        return "_" + id.ToString(CultureInfo.InvariantCulture);
    }
}
