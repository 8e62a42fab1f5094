// Stand-in for the portal's app API: an HttpListener on 127.0.0.1 at a free port, started in-process. Each
// answer is computed from the request and what the portal holds: its accounts (accounts.json), the tokens it
// issued and the push subscriptions stored for users.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Web;

namespace ValreVo.Portal
{
    public class PortalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<JsonElement> accounts;
        readonly ConcurrentDictionary<string, string> subscriptions = new ConcurrentDictionary<string, string>();

        public PortalServer()
        {
            using (var stream = typeof(PortalServer).Assembly.GetManifestResourceStream("accounts.json"))
            {
                accounts = JsonDocument.Parse(stream).RootElement.EnumerateArray().ToList();
            }
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public string BaseUrl { get; }

        public void Dispose() => listener.Close();

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            var request = context.Request;
            var response = context.Response;
            var body = new StreamReader(request.InputStream).ReadToEnd();
            string answer;
            if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/App/Index")
            {
                var startUrl = request.QueryString["startUrl"] ?? "/";
                response.Redirect(BaseUrl + startUrl);
                answer = $"redirect {startUrl}";
            }
            else if (request.HttpMethod == "GET")
            {
                answer = $"<html><body>{WebUtility.HtmlEncode(request.Url.AbsolutePath)}</body></html>";
            }
            else
            {
                answer = Post(request.Url.AbsolutePath, body);
                response.ContentType = "application/json";
            }
            Console.WriteLine($"[portal] {request.HttpMethod} {request.Url.PathAndQuery} {body} -> {answer}".Replace("  ", " "));
            var bytes = Encoding.UTF8.GetBytes(answer);
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        string Post(string path, string body)
        {
            switch (path)
            {
                case "/App/FBLoginWithDetails":
                    return Login(body, "fb_user_id", "fb_token");
                case "/App/AppleLoginWithDetails":
                    return Login(body, "apple_user_id", "apple_user_id");
                case "/App/NewAndroidMobileSubscription":
                case "/App/NewIosMobileSubscription":
                    var form = HttpUtility.ParseQueryString(body);
                    var pushSubscription = form["pushSubscription"];
                    if (string.IsNullOrEmpty(pushSubscription))
                    {
                        return JsonSerializer.Serialize(new { success = false });
                    }
                    var userID = form["userID"];
                    if (string.IsNullOrEmpty(userID))
                    {
                        subscriptions.TryRemove(pushSubscription, out _);
                    }
                    else if (accounts.Any(a => a.GetProperty("userGuid").GetString() == userID))
                    {
                        subscriptions[pushSubscription] = userID;
                    }
                    else
                    {
                        return JsonSerializer.Serialize(new { success = false });
                    }
                    return JsonSerializer.Serialize(new { success = true });
                default:
                    return JsonSerializer.Serialize(new { success = false, failedmessage = $"no such API: {path}" });
            }
        }

        /// <summary>
        /// A known account gets a new token; an unknown one a registration guid; one without its credential is refused.
        /// </summary>
        string Login(string body, string idField, string credentialField)
        {
            var login = JsonDocument.Parse(body).RootElement;
            string Field(string name) => login.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
            if (string.IsNullOrEmpty(Field(credentialField)))
            {
                return JsonSerializer.Serialize(new { success = false, failedmessage = $"{credentialField} is missing" });
            }
            var account = accounts.FirstOrDefault(a => a.GetProperty(idField).GetString() == Field(idField));
            if (account.ValueKind == JsonValueKind.Undefined)
            {
                return JsonSerializer.Serialize(new { success = false, registrationGuid = Guid.NewGuid() });
            }
            var userGuid = account.GetProperty("userGuid").GetString();
            var pushSubscription = Field("push_subscription");
            return JsonSerializer.Serialize(new
            {
                success = true,
                userIntID = account.GetProperty("userIntID").GetInt32(),
                userGuid,
                token = Guid.NewGuid().ToString("N"),
                pushsubscribed = pushSubscription != null && subscriptions.TryGetValue(pushSubscription, out var user) && user == userGuid
            });
        }
    }
}
