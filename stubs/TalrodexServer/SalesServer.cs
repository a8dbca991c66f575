// Stand-in for the back-office server: GET /api/auth, GET /api/logout and POST /api/v2/reports/olap
// (SALES only) over a JSON file of sales rows, on HttpListener.
// Arguments: URL prefix, the login and password hash it accepts, the sales rows file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace TalrodexServer
{
    /// <summary>
    /// The constructor loads the sales rows from the JSON file, starts the listener and runs Serve
    /// on a background thread, and Dispose closes the listener, which ends that loop. Serve handles
    /// one request at a time: it reads the body, sends method and path to Handle and writes back
    /// the status and text. A matching login and hash yields a fresh token kept in a set, logout
    /// removes it, and the OLAP route runs Report only for a known key. Report keeps the rows that
    /// pass every filter, groups them by their group fields joined with newlines and sums each
    /// aggregate field. Any error while parsing or filtering becomes a 400 carrying the exception
    /// message, and the date periods come from the server's local date.
    /// </summary>
    public sealed class SalesServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string login;
        private readonly string passwordHash;
        private readonly List<JObject> rows;
        private readonly HashSet<string> tokens = new HashSet<string>();

        public SalesServer(string prefix, string login, string passwordHash, string rowsFile)
        {
            this.login = login;
            this.passwordHash = passwordHash;
            rows = JArray.Parse(File.ReadAllText(rowsFile)).Cast<JObject>().ToList();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: TalrodexServer.exe <url prefix> <login> <password hash> <sales rows file>");
                Environment.Exit(2);
            }
            using (new SalesServer(args[0], args[1], args[2], args[3]))
            {
                Console.WriteLine("Back-office server stand-in listening on " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => listener.Close();

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var (status, answer) = Handle(request.HttpMethod + " " + request.Url.AbsolutePath, request.QueryString, body);
                Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} -> {status}");
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = status == 200 && answer.StartsWith("{") ? "application/json" : "text/plain";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Handle(string route, NameValueCollection query, string body)
        {
            switch (route)
            {
                case "GET /api/auth":
                    if (query["login"] != login || query["pass"] != passwordHash)
                        return (401, "Wrong login or password");
                    var token = Guid.NewGuid().ToString();
                    tokens.Add(token);
                    return (200, token);
                case "GET /api/logout":
                    tokens.Remove(query["key"] ?? "");
                    return (200, "");
                case "POST /api/v2/reports/olap":
                    if (!tokens.Contains(query["key"] ?? ""))
                        return (401, "Not authorized: no such key");
                    try
                    {
                        return (200, Report(JObject.Parse(body)).ToString());
                    }
                    catch (Exception e)
                    {
                        return (400, e.Message);
                    }
                default:
                    return (404, "Not found: " + route);
            }
        }

        /// <summary>
        /// Keeps the rows that pass every filter, groups them by the row fields and sums each
        /// aggregate field in each group.
        /// </summary>
        private JObject Report(JObject request)
        {
            if ((string)request["reportType"] != "SALES")
                throw new ArgumentException("Unsupported reportType: " + request["reportType"]);
            var filters = ((JObject)request["filters"])?.Properties().Select(filter => Filter(filter.Name, (JObject)filter.Value)).ToList()
                ?? new List<Func<JObject, bool>>();
            var groupFields = request["groupByRowFields"]?.ToObject<List<string>>() ?? new List<string>();
            var aggregateFields = request["aggregateFields"]?.ToObject<List<string>>() ?? new List<string>();

            var data = rows.Where(row => filters.All(filter => filter(row)))
                .GroupBy(row => string.Join("\n", groupFields.Select(field => row[field]?.ToString())))
                .Select(group => new JObject(
                    groupFields.Select(field => new JProperty(field, group.First()[field]))
                        .Concat(aggregateFields.Select(field => new JProperty(field, group.Sum(row => (decimal?)row[field] ?? 0))))));
            return new JObject(new JProperty("data", new JArray(data)));
        }

        private static Func<JObject, bool> Filter(string field, JObject filter)
        {
            switch ((string)filter["filterType"])
            {
                case "IncludeValues":
                    // Compared as text, so that 3 matches "3".
                    var values = new HashSet<string>(filter["values"].Select(value => value.ToString()));
                    return row => row[field] != null && values.Contains(row[field].ToString());
                case "DateRange":
                    var (low, high, includeLow, includeHigh) = Range(filter);
                    return row =>
                    {
                        if (row[field] == null || row[field].Type == JTokenType.Null)
                            return false;
                        var date = (DateTime)row[field];
                        return (includeLow ? date >= low : date > low) && (includeHigh ? date <= high : date < high);
                    };
                default:
                    throw new ArgumentException("Unknown filterType: " + filter["filterType"]);
            }
        }

        /// <summary>By the server's clock; a week starts on Monday.</summary>
        private static (DateTime, DateTime, bool, bool) Range(JObject filter)
        {
            var today = DateTime.Today;
            switch ((string)filter["periodType"])
            {
                case "TODAY":
                    return (today, today.AddDays(1), true, false);
                case "CURRENT_WEEK":
                    var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                    return (monday, monday.AddDays(7), true, false);
                case "CURRENT_MONTH":
                    var first = new DateTime(today.Year, today.Month, 1);
                    return (first, first.AddMonths(1), true, false);
                case "CUSTOM":
                    return ((DateTime)filter["from"], (DateTime)filter["to"], (bool?)filter["includeLow"] ?? false, (bool?)filter["includeHigh"] ?? false);
                default:
                    throw new ArgumentException("Unknown periodType: " + filter["periodType"]);
            }
        }
    }
}
