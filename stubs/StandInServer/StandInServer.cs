// Stand-in for the hosts the launcher reaches on the network, which can't be had here: a plain
// account sign-in service (POST /authenticate, /refresh, /validate, /invalidate, /signout) over the
// accounts it is given, and a file host that answers any other GET with the file that its path and
// query name under the folder it is given (version manifest, mod lists). It listens on 127.0.0.1
// only, on the port it is given or one it picks. Point YggdrasilAuthenticator.AuthServer and
// SomethingUseful's host settings at Address.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    /// <summary>
    /// Listens from the constructor until Dispose and answers each request on its own task. The
    /// session table is concurrent for that reason, while the accounts dictionary is only read
    /// after construction.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        /// <summary>
        /// Id is a fresh random token made per account when the server starts, so a profile's id
        /// differs on every run.
        /// </summary>
        private sealed record Account(string Email, string Password, string Name, string Id);
        /// <summary>
        /// Sessions are keyed by access token and remember the client token bound at sign-in, which
        /// later requests must match.
        /// </summary>
        private sealed record Session(string ClientToken, Account Account);

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _files;
        private readonly Dictionary<string, Account> _accounts;
        private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();

        /// <summary>http://127.0.0.1:port/</summary>
        public string Address { get; }

        /// <param name="files">The folder that GET requests are answered from.</param>
        /// <param name="accounts">E-mail, password and profile name of each account.</param>
        /// <param name="port">0 picks a free port.</param>
        public StandInServer(string files, IEnumerable<(string Email, string Password, string Name)> accounts, int port = 0)
        {
            _files = Path.GetFullPath(files);
            // ToDictionary throws ArgumentException when two accounts share an e-mail.
            _accounts = accounts.ToDictionary(a => a.Email, a => new Account(a.Email, a.Password, a.Name, NewToken()));
            if (port == 0)
            {
                // Binding a listener to port 0 lets the system pick a free loopback port; it is
                // released at once so HttpListener can take that number.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = $"http://127.0.0.1:{port}/";
            // HttpListener needs its prefixes to end in '/', which Address does.
            _listener.Prefixes.Add(Address);
            _listener.Start();
            // The accept loop runs in the background, so the constructor returns as soon as the
            // listener is started.
            Task.Run(Serve);
        }

        private static string NewToken() => Guid.NewGuid().ToString("N");

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose has closed the listener, and that ends the
                // loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                // Each request is handed off without awaiting, so a slow answer doesn't hold up
                // the next accept.
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                // Every POST goes to SignIn whatever its path; any other method, HEAD included, is
                // treated as a file request.
                var (status, body) = context.Request.HttpMethod.Equals("POST", StringComparison.OrdinalIgnoreCase)
                    ? SignIn(context.Request.Url.AbsolutePath, ReadJson(context.Request))
                    : File(context.Request.Url.PathAndQuery);
                response.StatusCode = status;
                if (body != null)
                {
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                // Malformed JSON (JObject.Parse throws) or any other error gives a bare 500, with
                // the exception written to stderr.
                response.StatusCode = 500;
                Console.Error.WriteLine(e);
            }
            finally
            {
                // Close runs on every path, so each request gets its status even when no body was
                // written.
                response.Close();
            }
        }

        private static JObject ReadJson(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            string text = reader.ReadToEnd();
            // An empty body counts as an empty object, so a bodyless /signout still gets its 204.
            return text.Length == 0 ? new JObject() : JObject.Parse(text);
        }

        private (int, byte[]) SignIn(string path, JObject request)
        {
            string accessToken = (string)request["accessToken"];
            string clientToken = (string)request["clientToken"];
            switch (path)
            {
                case "/authenticate":
                    // A missing username is looked up as "", which matches only an account
                    // registered with an empty e-mail; the password must match exactly.
                    if (!_accounts.TryGetValue((string)request["username"] ?? "", out var account) || account.Password != (string)request["password"])
                        return Error("Invalid credentials. Invalid username or password.");
                    return Signed(account, clientToken ?? NewToken());
                case "/validate":
                    return Live(accessToken, clientToken, out _) ? (204, null) : Error("Invalid token.");
                case "/refresh":
                    // Refresh retires the old access token before issuing a new one under the same
                    // client token, so only the newest token keeps validating.
                    if (!Live(accessToken, clientToken, out var session)) return Error("Invalid token.");
                    _sessions.TryRemove(accessToken, out _);
                    return Signed(session.Account, session.ClientToken);
                case "/invalidate":
                case "/signout":
                    // Always 204, even for an unknown or missing token.
                    if (accessToken != null) _sessions.TryRemove(accessToken, out _);
                    return (204, null);
                default:
                    return (404, null);
            }
        }

        /// <summary>
        /// A null access token becomes "", which holds no session. The client token is compared
        /// only when one is sent: with a session bound to client "c1", sending no client token or
        /// "c1" passes, and "c2" fails.
        /// </summary>
        private bool Live(string accessToken, string clientToken, out Session session) =>
            _sessions.TryGetValue(accessToken ?? "", out session) && (clientToken == null || clientToken == session.ClientToken);

        private (int, byte[]) Signed(Account account, string clientToken)
        {
            string accessToken = NewToken();
            _sessions[accessToken] = new Session(clientToken, account);
            return (200, Json(new JObject
            {
                ["accessToken"] = accessToken,
                ["clientToken"] = clientToken,
                ["selectedProfile"] = new JObject { ["id"] = account.Id, ["name"] = account.Name }
            }));
        }

        private static (int, byte[]) Error(string message) =>
            (403, Json(new JObject { ["error"] = "ForbiddenOperationException", ["errorMessage"] = message }));

        private static byte[] Json(JObject value) => Encoding.UTF8.GetBytes(value.ToString());

        private (int, byte[]) File(string pathAndQuery)
        {
            // The URL-decoded path and query are joined under the folder, so "/list?x=1" names a
            // file called "list?x=1". GetFullPath resolves "..", so "/../x" ends outside the
            // folder and fails the prefix check with a 404. "/" resolves to the folder itself and
            // also gets a 404.
            string path = Path.GetFullPath(Path.Combine(_files, Uri.UnescapeDataString(pathAndQuery).TrimStart('/')));
            return path.StartsWith(_files + Path.DirectorySeparatorChar) && System.IO.File.Exists(path)
                ? (200, System.IO.File.ReadAllBytes(path))
                : (404, null);
        }

        public void Dispose() => _listener.Close();
    }
}
