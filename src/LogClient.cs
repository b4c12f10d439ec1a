using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

public sealed class LogClient
{
    private readonly string baseUrl;
    private readonly string projectId;
    private readonly string accountId;
    private readonly string userName;
    private readonly string password;
    private readonly HttpClient httpClient;

    public LogClient(string baseUrl, string projectId, string accountId, string userName, string password)
    {
        // Trimming the trailing slash keeps the joined URL from getting a doubled separator.
        this.baseUrl = baseUrl.TrimEnd('/');
        this.projectId = projectId;
        this.accountId = accountId;
        this.userName = userName;
        this.password = password;
        this.httpClient = new HttpClient();
        // Basic credentials: user name and password joined by a separator, then Base64-encoded
        // from ASCII bytes. Any non-ASCII character is sent as '?'.
        string credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + StringTable.cq(270501581) + password));
        this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(StringTable.cq(270501573), credentials);
    }

    public async Task WriteLogAsync(string level, string message, string licenseEmail, Dictionary<string, object> properties)
    {
        // A null properties argument becomes an empty dictionary, so the JSON carries an empty
        // object instead of null.
        var entry = new LogEntry
        {
            Level = level,
            Message = message,
            LicenseEmail = licenseEmail,
            Properties = properties ?? new Dictionary<string, object>()
        };
        var content = new StringContent(JsonConvert.SerializeObject(new[] {entry}), Encoding.UTF8, StringTable.cq(270501564));
        string url = this.baseUrl + StringTable.cq(270501539) + this.projectId + StringTable.cq(270501535) + this.accountId + StringTable.cq(270501527);
        try
        {
            (await this.httpClient.PostAsync(url, content)).EnsureSuccessStatusCode();
        }
        catch (Exception ex)
        {
            Console.WriteLine(StringTable.cq(270501508) + ex.Message);
            throw;
        }
    }
}
