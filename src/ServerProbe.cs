using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Asks a back-end server for a number over HTTP.
/// </summary>
internal static class ServerProbe
{
    private static readonly HttpClient httpClient = new HttpClient();

    /// <summary>
    /// GETs the path on the server and returns the body as an integer, or null when the request
    /// fails or the body is no integer.
    /// </summary>
    public static async Task<int?> ReadNumberAsync(string server, string path)
    {
        try
        {
            string body = await httpClient.GetStringAsync("http://" + server + "/" + path);
            int value;
            return int.TryParse(body.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }
        catch
        {
            return null;
        }
    }
}
