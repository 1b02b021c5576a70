// Stand-in for the dealer's Auth0 tenant (account.example: password and refresh-token grants, password reset), its web addresses (images, www.selnevo.com) and Firebase Remote Config.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        static string B64Url(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        static IResult Web(string title, string body, int code = 200) => Results.Content(Html(title, body), "text/html; charset=utf-8", Encoding.UTF8, code);
        byte[] JwtKey => Encoding.UTF8.GetBytes(S(Dealer["auth0"], "signingKey"));

        // An HS256 JWT for the user: the access token (aud = the API) carries the e-mail and expiry the app reads; the id token has aud = the client.
        string Jwt(JsonObject u, string aud)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var a = Dealer["auth0"];
            var body = B64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + B64Url(JsonSerializer.SerializeToUtf8Bytes(new
            {
                iss = S(a, "issuer"), sub = S(u, "id"), aud, email = S(u, "email"), name = S(u, "firstName") + " " + S(u, "lastName"), iat = now, exp = now + (long)N(a["tokenLifetime"])
            }));
            return body + "." + B64Url(HMACSHA256.HashData(JwtKey, Encoding.ASCII.GetBytes(body)));
        }

        JsonObject TokenUser(string token)
        {
            var p = token.Split('.');
            if (p.Length != 3 || B64Url(HMACSHA256.HashData(JwtKey, Encoding.ASCII.GetBytes(p[0] + "." + p[1]))) != p[2]) return null;
            var s = p[1].Replace('-', '+').Replace('_', '/');
            var c = JsonNode.Parse(Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4)));
            return (long)c["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() && S(c, "aud") == S(Dealer["auth0"], "audience") ? Users.FirstOrDefault(x => S(x, "id") == S(c, "sub")) : null;
        }

        void SendReset(JsonObject u)
        {
            var t = B64Url(RandomNumberGenerator.GetBytes(16));
            var link = "https://account.example/lo/reset?ticket=" + t;
            List(Dealer, "mail").Add(new JsonObject
            {
                ["to"] = S(u, "email"), ["subject"] = "Reset your password", ["text"] = $"Hello {S(u, "firstName")}, choose a new password here: {link}",
                ["link"] = link, ["ticket"] = t, ["sent"] = Iso(DateTime.Now), ["expires"] = Iso(DateTime.Now.AddDays(1)), ["used"] = false
            });
        }
        JsonObject Ticket(string t) => Arr(Dealer["mail"]).LastOrDefault(m => S(m, "ticket") == t && !(bool)m["used"] && Dt(m["expires"]) > DateTime.Now);

        void MapDealerAuth()
        {
            app.MapPost("/account.example/oauth/token", async (HttpContext c) =>
            {
                if (!c.Request.HasFormContentType) return J(new { error = "invalid_request", error_description = "A form body is required" }, 400);
                var f = await c.Request.ReadFormAsync();
                string V(string k) => f[k];
                IResult Err(int code, string e, string d) => J(new { error = e, error_description = d }, code);
                lock (Dealer)
                {
                    var a = Dealer["auth0"];
                    if (V("client_id") != S(a, "clientId")) return Err(401, "access_denied", "Unauthorized");
                    if (!string.IsNullOrEmpty(V("audience")) && V("audience") != S(a, "audience")) return Err(403, "access_denied", "Service not found: " + V("audience"));
                    JsonObject u;
                    string refresh = null;
                    if (V("grant_type") is "password" or "http://auth0.com/oauth/grant-type/password-realm")
                    {
                        u = Users.FirstOrDefault(x => string.Equals(S(x, "email"), V("username")?.Trim(), StringComparison.OrdinalIgnoreCase));
                        if ((N(u?["failedLogins"]) ?? 0) >= N(a["maxFailedLogins"])) return Err(429, "too_many_attempts", "Your account has been blocked after multiple consecutive login attempts.");
                        if (u == null || S(u, "password") != V("password"))
                        {
                            if (u != null) u["failedLogins"] = (N(u["failedLogins"]) ?? 0) + 1;
                            return Err(403, "invalid_grant", "Wrong email or password.");
                        }
                        u["failedLogins"] = 0;
                        if ((V("scope") ?? "").Split(' ').Contains("offline_access")) List(u, "refreshTokens").Add(refresh = B64Url(RandomNumberGenerator.GetBytes(32)));
                    }
                    else if (V("grant_type") == "refresh_token")
                        u = Users.FirstOrDefault(x => List(x, "refreshTokens").Any(t => t.ToString() == V("refresh_token")));
                    else return Err(400, "unsupported_grant_type", "Unsupported grant type: " + V("grant_type"));
                    if (u == null) return Err(403, "invalid_grant", "Unknown or invalid refresh token.");
                    return J(new { access_token = Jwt(u, S(a, "audience")), refresh_token = refresh, id_token = Jwt(u, S(a, "clientId")), token_type = "Bearer", expires_in = (int)N(a["tokenLifetime"]), scope = V("scope") });
                }
            });
            app.MapGet("/account.example/lo/reset", (string ticket) =>
            {
                lock (Dealer) return Ticket(ticket) == null ? Web("This link has expired", "", 400)
                    : Web("Change your password", $"<form method='post'><input type='hidden' name='ticket' value='{ticket}'/><input type='password' name='password'/><input type='password' name='confirm'/><button type='submit'>Reset password</button></form>");
            });
            app.MapPost("/account.example/lo/reset", async (HttpContext c) =>
            {
                var f = await c.Request.ReadFormAsync();
                string pw = f["password"];
                lock (Dealer)
                {
                    var m = Ticket(f["ticket"]);
                    if (m == null) return Web("This link has expired", "", 400);
                    if (f.ContainsKey("confirm") && f["confirm"] != pw) return Web("Passwords do not match", "<p>Please enter the same password twice.</p>", 400);
                    if (pw == null || pw.Length < 8 || !pw.Any(char.IsUpper) || !pw.Any(char.IsLower) || !pw.Any(char.IsDigit))
                        return Web("Password is too weak", "<p>Use at least 8 characters with upper and lower case letters and a number.</p>", 400);
                    var u = Users.First(x => S(x, "email") == S(m, "to"));
                    u["password"] = pw; u["failedLogins"] = 0; u["refreshTokens"] = new JsonArray(); m["used"] = true;
                    return Web("Your password has been changed", "<p>You can now sign in to the app with your new password.</p>");
                }
            });

            app.MapGet("/_stub/remoteconfig", () => { lock (Dealer) return J(Dealer["remoteConfig"]); });
            app.MapMethods("/images.dealer.example/{**path}", new[] { "GET", "HEAD" }, (string path) =>
            {
                lock (Dealer) return S(Dealer["images"], path) is string b ? Results.File(Convert.FromBase64String(b), "image/" + Path.GetExtension(path).TrimStart('.').Replace("jpg", "jpeg")) : Results.NotFound();
            });
            app.MapGet("/www.selnevo.com/{**path}", (string path) =>
            {
                lock (Dealer)
                {
                    var car = Arr(Dealer["stock"]).FirstOrDefault(x => S(x, "url").EndsWith("/" + path?.TrimEnd('/')));
                    return car != null ? Web($"{S(car, "make")} {S(car, "model")} {S(car, "variant")}", $"<p>{S(car, "registration")}: {N(car["mileage"]):n0} miles, GBP {N(car["price"]):n0}</p>")
                        : Web("Example Motors: /" + path, "<ul>" + string.Concat(Arr(Dealer["stock"]).Select(x => $"<li><a href='{S(x, "url")}'>{S(x, "make")} {S(x, "model")}</a></li>")) + "</ul>");
                }
            });
        }
    }
}
