using System.Configuration;

/// <summary>
/// Repository URLs from the appSettings of the program's own configuration file.
/// </summary>
internal static class SettingsProvider
{
    /// <summary>The primary repository URL.</summary>
    public static string GetPrimaryRepositoryUrl()
    {
        return ConfigurationManager.AppSettings["PrimaryRepositoryUrl"];
    }

    /// <summary>The fallback repository URL.</summary>
    public static string GetFallbackRepositoryUrl()
    {
        return ConfigurationManager.AppSettings["FallbackRepositoryUrl"];
    }

    /// <summary>The secondary repository URL.</summary>
    public static string GetSecondaryRepositoryUrl()
    {
        return ConfigurationManager.AppSettings["SecondaryRepositoryUrl"];
    }
}
