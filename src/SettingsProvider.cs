using System.Configuration;

/// <summary>
/// Repository URLs from the appSettings of the program's own configuration file.
/// </summary>
internal static class SettingsProvider
{
    /// <summary>The primary repository URL.</summary>
    public static string ed()
    {
        return ConfigurationManager.AppSettings["PrimaryRepositoryUrl"];
    }

    /// <summary>The fallback repository URL.</summary>
    public static string er()
    {
        return ConfigurationManager.AppSettings["FallbackRepositoryUrl"];
    }

    /// <summary>The secondary repository URL.</summary>
    public static string ee()
    {
        return ConfigurationManager.AppSettings["SecondaryRepositoryUrl"];
    }
}
