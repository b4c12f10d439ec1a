using System.Collections.Generic;

/// <summary>
/// Payload for one remote log record. LogClient serializes it inside a one-element JSON array,
/// using these property names.
/// </summary>
public sealed class LogEntry
{
    private string level;
    private string message;
    private string licenseEmail;
    private Dictionary<string, object> properties;

    public string Level { get { return this.level; } set { this.level = value; } }
    public string Message { get { return this.message; } set { this.message = value; } }
    public string LicenseEmail { get { return this.licenseEmail; } set { this.licenseEmail = value; } }
    public Dictionary<string, object> Properties { get { return this.properties; } set { this.properties = value; } }
}
