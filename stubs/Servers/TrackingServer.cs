// Stands in for the GPS tracking REST service https://gps.tracking.example/1.0/, reached as an HTTP proxy on 127.0.0.1
// (CONNECT, then TLS with the self-signed tracking.crt, which the phone trusts through SSL_CERT_FILE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MagnuM.Servers
{
    public class TrackingServer : IDisposable
    {
        const string ServiceHost = "gps.tracking.example";
        const string ServicePath = "/1.0/";

        readonly CarsFile _file;
        readonly TcpListener _listener;
        readonly object _lock = new object();
        readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        readonly List<(string User, string Imei, string Id)> _systems = new List<(string, string, string)>();

        TrackingServer(CarsFile file, int port)
        {
            _file = file;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static TrackingServer Start(CarsFile file, int port)
        {
            var server = new TrackingServer(file, port);
            server._listener.Start();
            new Thread(server.AcceptLoop) { IsBackground = true }.Start();
            return server;
        }

        public void Stop() => _listener.Stop();

        public void Dispose() => Stop();

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop() closes the listener.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 30000;
                    Stream stream = new BufferedStream(client.GetStream());
                    var lines = ReadHead(stream);
                    var requestLine = lines[0].Split(' ');
                    if (requestLine[0] == "CONNECT")
                    {
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                        stream.Flush();
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(Certificate);
                        stream = tls;
                        lines = ReadHead(stream);
                        requestLine = lines[0].Split(' ');
                    }
                    if (requestLine.Length != 3)
                    {
                        return;
                    }
                    var headers = lines.Skip(1).Where(l => l.Contains(':'))
                        .ToLookup(l => l.Substring(0, l.IndexOf(':')).Trim(), l => l.Substring(l.IndexOf(':') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
                    var body = new byte[int.Parse(headers["Content-Length"].FirstOrDefault() ?? "0")];
                    stream.ReadExactly(body);

                    var method = requestLine[0];
                    var target = requestLine[1];
                    var uri = new Uri(target.StartsWith("/") ? "https://" + headers["Host"].FirstOrDefault() + target : target);
                    var (status, answer) = uri.Host != ServiceHost ? (502, new { message = "only " + ServiceHost + " is served" })
                        : !uri.AbsolutePath.StartsWith(ServicePath) ? (404, new { message = "not found" })
                        : Handle(method, uri.AbsolutePath.Substring(ServicePath.Length), HttpUtility.ParseQueryString(uri.Query),
                            headers["Authorization"].FirstOrDefault(), Encoding.UTF8.GetString(body));
                    Console.WriteLine($"tracking: {method} {uri.PathAndQuery} -> {status}");

                    var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                    var reason = Regex.Replace(((HttpStatusCode)status).ToString(), "(?<=[a-z])(?=[A-Z])", " ");
                    var response = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {reason}\r\nContent-Type: application/json; charset=utf-8\r\n"
                        + $"Content-Length: {json.Length}\r\nConnection: close\r\n\r\n");
                    stream.Write(response);
                    stream.Write(json);
                    stream.Flush();
                }
                catch (Exception e)
                {
                    Console.WriteLine($"tracking: request dropped: {e.Message}");
                }
            }
        }

        static readonly X509Certificate2 Certificate = X509Certificate2.CreateFromPemFile(
            Path.Combine(AppContext.BaseDirectory, "tracking.crt"), Path.Combine(AppContext.BaseDirectory, "tracking.key"));

        static string[] ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            int b;
            while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
            }
            return head.ToString().Split("\r\n");
        }

        (int, object) Handle(string method, string resource, System.Collections.Specialized.NameValueCollection query, string authorization, string body)
        {
            lock (_lock)
            {
                var route = method + " " + resource;
                JObject request = null;
                if (method == "POST")
                {
                    try
                    {
                        request = JObject.Parse(body);
                    }
                    catch (JsonReaderException)
                    {
                        return (400, new { message = "body is not a JSON object" });
                    }
                }

                if (route == "POST register")
                {
                    var username = (string)request["username"];
                    var password = (string)request["password"];
                    if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                    {
                        return (400, new { message = "username and password are required", errors = new[] { new { code = "missing_field", field = "user", resource = "user" } } });
                    }
                    if (_passwords.ContainsKey(username))
                    {
                        return (409, new { message = "user exists", errors = new[] { new { code = "exist", field = "user", resource = "user" } } });
                    }
                    _passwords[username] = password;
                    return (201, new { message = "registered" });
                }

                if (route == "POST auth")
                {
                    // The app reads a rejected sign-in only from a successful answer carrying "error".
                    var username = (string)request["username"] ?? "";
                    if ((string)request["grant_type"] != "password")
                    {
                        return (200, new { error = new { error = "unsupported_grant_type" } });
                    }
                    if (!_passwords.TryGetValue(username, out var password) || password != (string)request["password"])
                    {
                        return (200, new { error = new { error = "invalid_grant" } });
                    }
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                    _tokens[token] = username;
                    return (200, new { access_token = token });
                }

                var bearer = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : "";
                if (!_tokens.TryGetValue(bearer, out var user))
                {
                    return (401, new { message = "a valid bearer token is required" });
                }

                if (route == "POST account/systems")
                {
                    var imeis = (request["imeis"] as JArray)?.Select(x => (string)x).ToArray();
                    if ((string)request["cmd"] != "add" || imeis == null || imeis.Any(string.IsNullOrEmpty))
                    {
                        return (400, new { message = "expected {cmd:\"add\", imeis:[...]}" });
                    }
                    return (200, imeis.Select(imei =>
                    {
                        var system = _systems.FirstOrDefault(s => s.User == user && s.Imei == imei);
                        if (system.Id == null)
                        {
                            system = (user, imei, (_systems.Count + 1).ToString());
                            _systems.Add(system);
                        }
                        return new { result = "ok", system = new { imei = system.Imei, id = system.Id } };
                    }).ToArray());
                }

                if (route == "GET systems")
                {
                    return (200, _systems.Where(s => s.User == user).Select(s => new { imei = s.Imei, id = s.Id }).ToArray());
                }

                var parts = resource.Split('/');
                if (method != "GET" || parts[0] != "geos" || parts.Length > 3 || (parts.Length == 3 && parts[2] != "hours"))
                {
                    return (404, new { message = "not found" });
                }
                var id = parts[1];
                var imeiKey = _systems.FirstOrDefault(s => s.User == user && s.Id == id).Imei;
                if (imeiKey == null)
                {
                    return (404, new { message = "no such system" });
                }
                if (!long.TryParse(query["from"], out var from) || !long.TryParse(query["to"], out var to))
                {
                    return (400, new { message = "from and to (unix hours) are required" });
                }
                // The app converts back with DateTimeOffset.FromUnixTimeSeconds(dt).DateTime.ToLocalTime().
                var points = (_file.Cars.FirstOrDefault(c => imeiKey.StartsWith(c.Imei + "-"))?.Track ?? new List<TrackPoint>())
                    .Select(p => (Dt: new DateTimeOffset(p.Time.ToUniversalTime()).ToUnixTimeSeconds(), P: p))
                    .OrderBy(p => p.Dt).ToList();

                if (parts.Length == 3)
                {
                    var hours = points.Select(p => p.Dt / 3600).Where(h => h >= from && h <= to).Distinct().ToArray();
                    // The app's calendar throws on an empty list; a failed call it ignores.
                    return hours.Length == 0 ? (404, new { message = "no points in range" }) : (200, new { system = id, from, to, hours });
                }

                // "to" is the next day's midnight hour: points from that hour on belong to the next day.
                var day = points.Where(p => p.Dt >= from * 3600 && p.Dt < to * 3600).Select(p => new
                {
                    fSource = p.P.FSource, sats = p.P.Sats, dt = p.Dt, latitude = p.P.Latitude, longitude = p.P.Longitude,
                    speed = p.P.Speed, vin = p.P.Vin, vout = p.P.Vout, fuel = p.P.Fuel
                }).ToArray();
                // The app throws on an empty array; a failed call it shows as ServerUnavailableMessage.
                return day.Length == 0 ? (404, new { message = "no points in range" }) : (200, day);
            }
        }
    }
}
