// Stand-in for the operator's backend: the loopback HTTP server, its routing, its state and the reply helpers.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend
{
    /// <summary>
    /// The backend stand-in. Start(port) serves on 127.0.0.1:port (0 = a free port) until Stop().
    /// State is the data file's JSON, changed in memory by the requests; lock on it when reading it
    /// from another thread. Card charges stay declined unless PayCards is set.
    /// </summary>
    public partial class BackendServer
    {
        public JsonObject State { get; private set; }
        public bool PayCards { get; set; }
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port;

        WebApplication app;
        readonly List<Route> routes = new List<Route>();

        public static BackendServer Start(int port = 8085)
        {
            var s = new BackendServer();
            s.State = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            s.Prepare();
            s.MapCatalogos(); s.MapCuenta(); s.MapSaldos(); s.MapPagos(); s.MapServicios(); s.MapDth();
            var b = WebApplication.CreateSlimBuilder();
            b.Logging.ClearProviders();
            b.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            b.WebHost.ConfigureKestrel(o => o.Listen(System.Net.IPAddress.Loopback, port));
            s.app = b.Build();
            s.app.Run(s.Handle);
            s.app.StartAsync().GetAwaiter().GetResult();
            s.Port = new Uri(s.app.Urls.First()).Port;
            return s;
        }

        public void Stop()
        {
            app?.StopAsync().GetAwaiter().GetResult();
            app?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            app = null;
        }

        /// <summary>The line of a phone number, or null.</summary>
        public JsonObject Line(string telefono) { lock (State) return Lineas[telefono ?? ""]?.AsObject(); }
        /// <summary>The user of an e-mail, or null.</summary>
        public JsonObject User(string email) { lock (State) return FindUser(email); }

        /// <summary>No console signal handling inside the server (the command line and the tests decide when to stop).</summary>
        class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }

        // ------------------------------------------------------------------ routing

        class Route
        {
            public string Method; public string[] Segs; public Func<Req, object> Handler; public bool CheckToken;
        }

        /// <summary>One request: its path parameters, query, body and the host it was sent to.</summary>
        public class Req
        {
            public Dictionary<string, string> P = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public IQueryCollection Query;
            public JsonObject Body;
            public Dictionary<string, string> Form = new Dictionary<string, string>();
            public string Host, Authorization;
            public string this[string k] => P.TryGetValue(k, out var v) ? v : Body?[k]?.ToString();
            public int Pais => int.TryParse(this["pais"], out var p) ? p : 0;
        }

        /// <summary>A reply that is not JSON: a redirect, a page or an image.</summary>
        class Raw { public int Status = 200; public string ContentType; public byte[] Bytes; public string Location; }

        /// <summary>
        /// Adds a route. The pattern is "METHOD /a/b/{name}/..."; literal segments match
        /// without case, {name} takes one segment. A {token} segment (or the token of a JSON body) is checked
        /// against the session of the line in {tel} (or the body's numTelefono): -1107 when it does not match.
        /// </summary>
        void On(string pattern, Func<Req, object> handler, bool checkToken = true)
        {
            var sp = pattern.IndexOf(' ');
            var segs = pattern.Substring(sp + 1).Trim('/').Split('/');
            routes.Add(new Route { Method = pattern.Substring(0, sp), Segs = segs, Handler = handler, CheckToken = checkToken });
        }

        async Task Handle(HttpContext ctx)
        {
            var raw = ctx.Features.Get<IHttpRequestFeature>().RawTarget ?? ctx.Request.Path.Value;
            var q = raw.IndexOf('?');
            var path = q >= 0 ? raw.Substring(0, q) : raw;
            var parts = path.Split('/').Skip(1).ToList();
            if (parts.Count > 0 && parts[^1] == "") parts.RemoveAt(parts.Count - 1);
            var segs = parts.Select(Unescape).ToArray();
            var req = new Req { Query = ctx.Request.Query, Host = ctx.Request.Host.Value, Authorization = ctx.Request.Headers.Authorization };
            string body = null;
            if (ctx.Request.ContentLength > 0 || ctx.Request.Headers.TransferEncoding.Count > 0)
                using (var rd = new StreamReader(ctx.Request.Body, Encoding.UTF8)) body = await rd.ReadToEndAsync();
            if (!string.IsNullOrWhiteSpace(body))
            {
                if (body.TrimStart().StartsWith("{"))
                    try { req.Body = JsonNode.Parse(body) as JsonObject; } catch (JsonException) { }
                else
                    foreach (var kv in body.Split('&'))
                    {
                        var eq = kv.IndexOf('=');
                        if (eq > 0) req.Form[Uri.UnescapeDataString(kv.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(kv.Substring(eq + 1).Replace('+', ' '));
                    }
            }

            object result = null;
            var route = routes.FirstOrDefault(r => Match(r, ctx.Request.Method, segs, req));
            if (route == null)
            {
                Console.WriteLine("backend: no route for " + ctx.Request.Method + " " + raw);
                result = new Raw { Status = 404, ContentType = "application/json", Bytes = Encoding.UTF8.GetBytes(M("-1", "Servicio no disponible").ToJsonString(JsonOut)) };
            }
            else
            {
                try
                {
                    lock (State)
                        result = route.CheckToken && !TokenOk(req) ? M(SesionExpirada, "Su sesión ha expirado") : route.Handler(req);
                }
                catch (Exception e)
                {
                    Console.WriteLine("backend: " + raw + ": " + e);
                    result = M("-1", "Error interno: " + e.Message);
                }
            }
            if (result is Raw r)
            {
                ctx.Response.StatusCode = r.Status;
                if (r.Location != null) ctx.Response.Headers.Location = r.Location;
                if (r.ContentType != null) ctx.Response.ContentType = r.ContentType;
                if (r.Bytes != null) await ctx.Response.Body.WriteAsync(r.Bytes);
                return;
            }
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.Body.WriteAsync(Encoding.UTF8.GetBytes(((JsonNode)result).ToJsonString(JsonOut)));
        }

        static string Unescape(string s)
        {
            s = Uri.UnescapeDataString(s);
            // MyHelpers.cleanInput sends "/" inside a value as %252F, which arrives here as %2F.
            return s.Replace("%2F", "/").Replace("%2f", "/");
        }

        static bool Match(Route r, string method, string[] segs, Req req)
        {
            if (!r.Method.Equals(method, StringComparison.OrdinalIgnoreCase)) return false;
            var rest = r.Segs[^1].StartsWith("{*");
            if (rest ? segs.Length < r.Segs.Length - 1 : r.Segs.Length != segs.Length) return false;
            var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < r.Segs.Length; i++)
            {
                var s = r.Segs[i];
                if (rest && i == r.Segs.Length - 1) p[s.Trim('{', '}', '*')] = string.Join("/", segs.Skip(i));
                else if (s.StartsWith("{")) p[s.Trim('{', '}')] = segs[i];
                else if (!s.Equals(segs[i], StringComparison.OrdinalIgnoreCase)) return false;
            }
            foreach (var kv in p) req.P[kv.Key] = kv.Value;
            return true;
        }

        // ------------------------------------------------------------------ sessions

        public const string SesionExpirada = "-1107";

        /// <summary>Hands out a new session token for a user (and the line it logged in with).</summary>
        string NewToken(string email, string telefono)
        {
            var t = Guid.NewGuid().ToString("N");
            Sesiones[t] = new JsonObject { ["email"] = email, ["telefono"] = telefono, ["inicio"] = Now() };
            return t;
        }

        /// <summary>
        /// A request that carries a token is good when the token was handed out by a login and the line
        /// it asks about belongs to the same user (or is the line the session was opened with).
        /// </summary>
        bool TokenOk(Req r)
        {
            var token = r.P.ContainsKey("token") ? r.P["token"] : r.Body?["token"]?.ToString();
            var tel = r.P.TryGetValue("tel", out var t) ? t : r.Body?["numTelefono"]?.ToString();
            // A new TV customer (not signed in) sends "NULL" for both the number and the token, or an empty token.
            if (string.IsNullOrEmpty(token) || (token == "NULL" && tel is null or "NULL" or "0")) return true;
            var s = Sesiones[token]?.AsObject();
            if (s == null) return false;
            if (string.IsNullOrEmpty(tel) || tel == "0" || tel == "NULL") return true;
            if (tel == Str(s, "telefono")) return true;
            var line = Lineas[tel];
            return line != null && Str(line, "usuario") == Str(s, "email");
        }

        JsonObject Sesiones => (JsonObject)(State["sesiones"] ??= new JsonObject());
        JsonObject Lineas => State["lineas"].AsObject();
        JsonArray Usuarios => State["usuarios"].AsArray();

        JsonObject FindUser(string email) =>
            Usuarios.Select(u => u.AsObject()).FirstOrDefault(u => string.Equals(Str(u, "email"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

        // ------------------------------------------------------------------ reply helpers

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = false };

        /// <summary>"Director" style reply: mensaje{codResultado, mostrar, descripcion} and token. mostrar is "1" when there is a text to show.</summary>
        static JsonObject M(string cod = "0", string descripcion = null, string token = null, bool mostrar = true)
        {
            var o = new JsonObject
            {
                ["mensaje"] = new JsonObject
                {
                    ["codResultado"] = cod,
                    ["mostrar"] = mostrar && !string.IsNullOrEmpty(descripcion) ? "1" : "0",
                    ["descripcion"] = descripcion ?? ""
                }
            };
            if (token != null) o["token"] = token;
            return o;
        }

        /// <summary>M reply for a request that carries a token: the same token goes back.</summary>
        static JsonObject MT(Req r, string cod = "0", string descripcion = null, bool mostrar = true) => M(cod, descripcion, r["token"], mostrar);

        /// <summary>"Admon" style reply: cod_error and codResultado (ints), estado, descripcionError, registros, fecha, retorno.</summary>
        static JsonObject A(JsonNode retorno = null, int cod = 0, string descripcion = "")
        {
            var o = new JsonObject
            {
                ["cod_error"] = cod, ["codResultado"] = cod, ["estado"] = cod == 0 ? "OK" : "ERROR",
                ["descripcionError"] = descripcion, ["fecha"] = DateTime.Now.ToString("yyyyMMddHHmmss"),
                ["registros"] = retorno is JsonArray a ? a.Count : retorno == null ? 0 : 1
            };
            if (retorno != null) o["retorno"] = retorno;
            return o;
        }

        static string Str(JsonNode n, string k) => n?[k] is JsonValue v ? v.ToString() : null;
        static double Num(JsonNode n, string k) => n?[k] is JsonValue v && double.TryParse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        static int Int(JsonNode n, string k) => (int)Num(n, k);
        static JsonArray Arr(JsonNode n, string k) => (JsonArray)(n[k] ??= new JsonArray());
        static JsonNode Clone(JsonNode n) => n?.DeepClone();
        static string Now() => DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
        static string Money(double v) => v.ToString("0.00", CultureInfo.InvariantCulture);
        static double ParseNum(string s) =>
            double.TryParse(new string((s ?? "").Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        /// <summary>Converts every value of an object to a string (for reply classes whose fields are all strings).</summary>
        static JsonObject Strings(JsonNode n)
        {
            var o = new JsonObject();
            foreach (var kv in n.AsObject())
                o[kv.Key] = kv.Value is JsonValue v ? v.ToString() : Clone(kv.Value);
            return o;
        }

        int NextId(string name)
        {
            var ids = (JsonObject)(State["secuencias"] ??= new JsonObject());
            var n = (ids[name] is JsonValue v ? (int)v : 1000) + 1;
            ids[name] = n;
            return n;
        }

        JsonObject Pais(int codPais) => State["paises"].AsArray().Select(p => p.AsObject()).FirstOrDefault(p => Int(p, "codPais") == codPais);
        string Moneda(int codPais) => Str(Pais(codPais), "moneda") ?? "$";
        string Amount(int codPais, double v) => Moneda(codPais) + " " + Money(v);

        /// <summary>Text of the data file with {host} replaced by this server's address as the client sees it.</summary>
        static string HostIn(string s, Req r) => s?.Replace("{host}", "http://" + r.Host);

        /// <summary>Fills what the data file leaves out: each line gets the lists the routes keep.</summary>
        void Prepare()
        {
            foreach (var kv in Lineas)
            {
                var l = kv.Value.AsObject();
                l["numTelefono"] = kv.Key;
                foreach (var k in new[] { "bolsas", "consumos", "facturas", "recargas", "llamadas", "favoritos", "notificaciones", "referidos",
                                          "servicios", "paquetesContratados", "suscripcionesPaquetes", "historialCompras", "ofertas", "recargasRecurrentes",
                                          "pagosRecurrentes", "cobrosHistoricos", "serviciosAdicionales", "movimientos" })
                    Arr(l, k);
            }
            foreach (var u in Usuarios) { Arr(u, "tarjetas"); Arr(u, "tarjetasPGP"); Arr(u, "historialPagos"); }
        }
    }
}
