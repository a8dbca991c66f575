/*
 * HTTP access to the back-office server used for dashboard figures. The server address is read
 * from the cash server's config.xml under the user's application data folder. The three calls form
 * one session: fetch a token, pass it as the key to the OLAP report request, then send it to
 * logout. Every call catches exceptions and returns a Result, so transport errors and timeouts
 * come back as a Failure carrying the exception message rather than being thrown; non-success HTTP
 * replies from the token and OLAP calls return the response body as the error.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer.OlapRequest;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer
{
    internal class TalrodexServerApi
    {
        private readonly HttpClient _httpClient;
        private readonly string _serverUrl;
        private readonly string _login = "Talrodex";
        private readonly string _pass = "YOUR_PASSWORD_HASH";

        public TalrodexServerApi()
        {
            // A missing file or a missing serverUrl element gives null here.
            var serverUrl = GetServerUrl();
            if (serverUrl == null)
                PluginContext.Shutdown("Cannot parse server address from POS config.xml");
            _serverUrl = serverUrl;
            
            _httpClient = new HttpClient()
            {
                BaseAddress = new Uri(_serverUrl)
            };
            
            // Sent with every request made through this client.
            _httpClient.DefaultRequestHeaders.Add("Accept-Language", "En");
            // A request that runs past 20 seconds throws, and the catch blocks below turn that
            // into a Failure.
            _httpClient.Timeout = TimeSpan.FromSeconds(20);
        }

        public async Task<Result<string>> GetTokenApiRequest()
        {
            try
            {
                // The URL is absolute, so the client's BaseAddress is not combined with it; login
                // and password travel in the query string, escaped.
                var url = $"{_serverUrl}/api/auth?login={Uri.EscapeDataString(_login)}&pass={Uri.EscapeDataString(_pass)}";
                var response = await _httpClient.GetAsync(url);
                // The body is read before the status check so a failed reply still passes the
                // server's own text back as the error.
                var token = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                    return Result<string>.Failure(token);

                // Surrounding quotes and line breaks are stripped so a token returned as a quoted
                // string still parses, and anything that is then not a GUID is rejected.
                token = token.Trim('"', '\r', '\n');
                if (!Guid.TryParse(token, out _))
                    return Result<string>.Failure("Incorrect token - " + token);
                
                return Result<string>.Success(token);
            }
            catch (Exception ex)
            {
                return Result<string>.Failure(ex.Message);
            }
        }

        public async Task<Result<bool>> TokenLogoutApiRequest(string token)
        {
            try
            {
                var url = $"{_serverUrl}/api/logout?key={Uri.EscapeDataString(token)}";
                // The reply status is not checked; only an exception makes logout report failure.
                await _httpClient.GetAsync(url);
                return Result<bool>.Success(true);
            }
            catch (Exception ex)
            {
                return Result<bool>.Failure(ex.Message);
            }
        }

        public async Task<Result<string>> GetOlapDataApiRequest(string token, OlapReportRequest body)
        {
            try
            {
                var url = $"{_serverUrl}/api/v2/reports/olap?key={Uri.EscapeDataString(token)}";
                var jsonContent = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(url, jsonContent);
                var responseContent = await response.Content.ReadAsStringAsync();

                // A non-success status returns the raw body as the error; on success the body is
                // returned unparsed for the caller to deserialize.
                if (!response.IsSuccessStatusCode)
                    return Result<string>.Failure(responseContent);

                return Result<string>.Success(responseContent);
            }
            catch (Exception ex)
            {
                return Result<string>.Failure(ex.Message);
            }
        }

        public static string GetServerUrl()
        {
            // Resolves to <ApplicationData>\Talrodex\CashServer\config.xml for the current user.
            var filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Talrodex",
                "CashServer", "config.xml");
            if (!File.Exists(filename))
                return null;
            
            var xml = XDocument.Load(filename);
            // Takes the first serverUrl element at any depth, or null if the document has none.
            return xml.Descendants("serverUrl").FirstOrDefault()?.Value;
        }
    }
}
