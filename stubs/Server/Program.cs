// Stand-in for the companies' web APIs: one ASP.NET Core program serving the apps' routes from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CustomerApp.Server
{
    public class ApiError : Exception { public ApiError(string m) : base(m) { } }

    public partial class Server
    {
        const string HS = "/mba.example/HappylifeFSAPI/", GW = "/mba.example/JalvoTorAPIGateway/api/v1/", EDDY = "/hpl.example/lornevia_SmcMobile/api/v1/",
            PRIV = "/hpl.example/HappyLifeClub/api/privilege/", MAINT = "/maintenance.example/api/";
        static readonly JsonSerializerOptions Opt = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        JsonObject Db;
        WebApplication app;
        readonly RSA rsa = RSA.Create();
        readonly Random rnd = new();
        readonly JsonArray events = new(), logs = new(), sms = new();
        readonly System.Threading.AsyncLocal<string> self = new();

        // An address of a file this stand-in serves, as the app must fetch it: the stand-in's own address, then the host as the first segment.
        string Self(string url) => Uri.TryCreate(url, UriKind.Absolute, out var u) ? $"{self.Value}/{u.Host}{u.PathAndQuery}" : url;

        public static WebApplication Build(string[] args, string dataFile = null)
        {
            var b = WebApplication.CreateBuilder(args);
            b.Logging.ClearProviders();
            var s = new Server { app = b.Build() };
            s.app.Use((c, next) => { c.Request.Path = c.Request.Path.Value.Replace("//", "/"); s.self.Value = $"{c.Request.Scheme}://{c.Request.Host}"; return next(); });
            s.app.UseRouting();
            s.Db = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            s.rsa.FromXmlString((string)s.Db["rsaKey"]);
            s.Dealer = LoadDealer(dataFile);
            s.app.MapGet("/_stub/sms", () => J(s.sms));
            s.app.MapGet("/_stub/publickey", () => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s.rsa.ToXmlString(false))));
            s.app.MapFallback((HttpContext c) => { Console.Error.WriteLine($"stand-in: no route for {c.Request.Method} {c.Request.Path}"); return J(new { Message = "No route " + c.Request.Path }, 404); });
            s.app.MapGet(HS + "lornevia/GetDateTimeNow", () => J(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")));
            s.app.MapGet("/_stub/events", () => J(new { events = s.events, logs = s.logs }));
            s.MapStart(); s.MapLogin(); s.MapHelpers(); s.MapPolicies(); s.MapClaims(); s.MapDocuments(); s.MapClub(); s.MapPayments(); s.MapMisc(); s.MapDealer();
            return s.app;
        }

        public static void Main(string[] args)
        {
            var app = Build(args);
            app.Start();
            Console.WriteLine("Server stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        static IResult J(object o, int code = 200) => Results.Text(JsonSerializer.Serialize(o, Opt), "application/json; charset=utf-8", Encoding.UTF8, code);
        static IResult Hs(object output) => J(new { status = true, output = JsonSerializer.Serialize(output, Opt), textError = (string)null });
        static IResult HsOk(object data) => Hs(new { IsSuccess = true, ErrorMessage = "", Data = data });
        static IResult HsNo(string msg) => Hs(new { IsSuccess = false, ErrorMessage = msg, Data = (object)null });
        static IResult HsErr(string msg) => J(new { status = false, output = (string)null, textError = msg });
        static object Done(bool ok = true, string msg = "") => new { ProcessResult = new { Successed = ok, ErrorMessage = msg }, Successed = ok, ErrorMessage = msg };

        void Post(string path, Func<JsonNode, IResult> f, Func<string, IResult> err) => app.MapPost(path, async (HttpContext c) =>
        {
            JsonNode b = null;
            try { b = await JsonNode.ParseAsync(c.Request.Body); } catch { }
            lock (Db) try { return f(b); } catch (ApiError e) { return err(e.Message); }
        });
        void H(string name, Func<JsonNode, IResult> f) => Post(HS + "lornevia/" + name, f, HsErr);
        void G(string name, Func<JsonNode, object> f) => Post(GW + name, b => J(f(b) ?? new { }), m => J(new { Successed = false, ErrorMessage = m }, 400));
        void Get(string path, Func<HttpRequest, object> f) => app.MapGet(path, (HttpRequest r) =>
        {
            lock (Db) try { return J(f(r)); } catch (ApiError e) { return J(new { Message = e.Message }, 404); }
        });

        string Dec(string s)
        {
            if (string.IsNullOrEmpty(s) || s.Length < 64) return s;
            try
            {
                var d = rsa.Decrypt(Convert.FromBase64String(s), RSAEncryptionPadding.Pkcs1);
                return d.Length > 1 && (d[1] == 0 || d[1] == 0x0E) ? Encoding.Unicode.GetString(d) : Encoding.UTF8.GetString(d); // UTF-16 starting with a Latin or Thai letter
            }
            catch { return s; }
        }

        IEnumerable<string> Strs(JsonNode n) => n switch
        {
            JsonObject o => o.SelectMany(p => Strs(p.Value)),
            JsonArray a => a.SelectMany(Strs),
            JsonValue v => new[] { Dec(v.ToString()) },
            _ => Array.Empty<string>()
        };
        string V(JsonNode b, string key) => b is JsonObject o ? Dec(o.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Value?.ToString()) : null;
        static IEnumerable<JsonObject> Arr(JsonNode n) => n is JsonArray a ? a.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();
        static string S(JsonNode o, string key) => o?[key]?.ToString();
        JsonArray List(JsonObject o, string key) => o[key] as JsonArray ?? (JsonArray)(o[key] = new JsonArray());

        IEnumerable<JsonObject> Customers => Arr(Db["customers"]);
        JsonObject FindCust(JsonNode b)
        {
            var vals = Strs(b).Select(v => v.TrimStart('0')).ToHashSet();
            return Customers.FirstOrDefault(c => vals.Contains(S(c, "NAME_ID").TrimStart('0')) || vals.Contains(S(c, "NATIONAL_ID")));
        }
        JsonObject Cust(JsonNode b) => FindCust(b) ?? throw new ApiError("ไม่พบข้อมูลลูกค้า กรุณาเข้าสู่ระบบใหม่อีกครั้ง");
        JsonObject Pol(JsonNode b, JsonObject c)
        {
            var vals = Strs(b).ToHashSet();
            return Arr(c["policies"]).FirstOrDefault(p => vals.Contains(S(p, "POLICY_ID")) || vals.Contains(S(p, "POLICY")))
                ?? throw new ApiError("ไม่พบข้อมูลกรมธรรม์");
        }
        static string FullName(JsonObject c) => S(c, "NAME") + " " + S(c, "SURNAME");
        static IEnumerable<JsonObject> Page(JsonNode list, string range)
        {
            var r = (range ?? "0,100000").Split(',');
            return Arr(list).Skip(int.Parse(r[0])).Take(int.Parse(r[1]));
        }
        static string ThaiDate(string iso) => DateTime.TryParse(iso, out var d) ? d.ToString("dd/MM/") + (d.Year + 543) : iso;
        static string Money(JsonNode n) => Money((decimal?)n ?? 0);
        static string Money(decimal d) => d.ToString("#,##0.00");
        string NewId() => rnd.Next(100000, 999999).ToString();

        string SendOtp(string phone, string nameId)
        {
            string code = rnd.Next(0, 1000000).ToString("D6"), reference = ((char)('A' + rnd.Next(26))).ToString() + (char)('A' + rnd.Next(26)) + rnd.Next(1000, 9999);
            sms.Add(new JsonObject { ["phone"] = phone, ["nameId"] = nameId, ["ref"] = reference, ["otp"] = code, ["used"] = false, ["expires"] = DateTime.UtcNow.AddMinutes(5).ToString("o"),
                ["text"] = $"รหัส OTP ของท่านคือ {code} (รหัสอ้างอิง {reference}) ใช้ได้ภายใน 5 นาที" });
            return reference;
        }
        string UseOtp(string reference, string code)
        {
            var o = Arr(sms).LastOrDefault(x => S(x, "ref") == reference);
            if (o == null || (bool)o["used"] || S(o, "otp") != code) return "รหัส OTP ไม่ถูกต้อง กรุณาลองใหม่อีกครั้ง";
            if (DateTime.Parse(S(o, "expires")).ToUniversalTime() < DateTime.UtcNow) return "รหัส OTP หมดอายุ กรุณาขอรหัสใหม่";
            o["used"] = true;
            return null;
        }
    }
}
