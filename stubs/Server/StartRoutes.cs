// Stand-in for the insurer's start-up services: app version/maintenance, analytics, error log, tier, popup event, tutorial, terms and consents.
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        static int[] Ver(string v) => (v ?? "0").Split('.').Select(x => int.TryParse(x, out var i) ? i : 0).Concat(new int[4]).Take(4).ToArray();
        static bool Older(string a, string b) => Ver(a).Zip(Ver(b)).SkipWhile(p => p.First == p.Second).Select(p => p.First < p.Second).FirstOrDefault();

        void MapStart()
        {
            var a = Db["app"];
            Post(MAINT + "AppVersion", b =>
            {
                if (V(b, "ApplicationCode") != S(a, "ApplicationCode")) return J(new { ErrorMessage = "ไม่พบ ApplicationCode" }, 400);
                string v = V(b, "Version");
                return J(new { NewVersion = Older(v, S(a, "LatestVersion")), ForceUpdate = Older(v, S(a, "MinimumVersion")),
                    Url = S(a["StoreUrl"], V(b, "Platform") ?? "") ?? S(a["StoreUrl"], "Android"), ErrorMessage = (string)null });
            }, m => J(new { ErrorMessage = m }, 400));
            // The operator's console: merges the posted JSON into the app settings (versions, store addresses, maintenance), e.g. {"MinimumVersion":"2.0.0"}.
            app.MapMethods("/_stub/app", new[] { "PATCH" }, async (HttpContext c) =>
            {
                var b = (await JsonNode.ParseAsync(c.Request.Body)).AsObject();
                lock (Db) { Merge(a.AsObject(), b); return J(a); }
            });
            app.MapGet(MAINT + "Maintenance", (HttpRequest r) => r.Query["ApplicationCode"] == S(a, "ApplicationCode")
                ? J(a["Maintenance"]) : J(new { ErrorMessage = "ไม่พบ ApplicationCode" }, 400));

            app.MapPost("/tracking.example/trackers/events", async (HttpContext c) =>
            {
                try { events.Add(await JsonNode.ParseAsync(c.Request.Body)); return J(new { }); }
                catch { return J(new { message = "invalid event" }, 400); }
            });
            G("SendLogSentry", b => { logs.Add(b?.DeepClone()); return new { Successed = true }; });

            G("GetDataCustomerTier", b =>
            {
                var c = Cust(b);
                return new { CustomerName = FullName(c), TierName = S(c, "TIER_NAME"), TierLevel = (int)c["TIER_LEVEL"] };
            });
            G("GetDataPopupEventInfo", b =>
            {
                var c = Cust(b);
                var seen = List(c, "SEEN_EVENTS");
                var e = Arr(Db["popupEvents"]).FirstOrDefault(x => DateTime.Parse(S(x, "start")) <= DateTime.Now && DateTime.Now <= DateTime.Parse(S(x, "end"))
                    && !seen.Any(s => s.ToString() == S(x, "eventCode")));
                if (e == null) return new { };
                seen.Add(S(e, "eventCode"));
                return new { eventCode = S(e, "eventCode"), bannerUrl = S(e, "bannerUrl") };
            });

            H("Tutorial/GetTutorial", b => Hs(Arr(Db["tutorials"]).Where(t => DateTime.Parse(S(t, "LaunchDate")) <= DateTime.Now)));

            H("ConsentService/GetSiteCode", b =>
            {
                string site = V(b, "SiteCode"), code = V(b, "ConsentCode"), who = V(b, "NameId") ?? V(b, "AuthId");
                var list = Arr(Db["consentSites"]).Where(x => S(x, "SiteCode") == site && (code == null || S(x, "ConsentCode") == code)).ToList();
                if (!list.Any()) return Hs(new { ErrorMessage = "ไม่พบข้อมูล SiteCode " + site });
                var given = Arr(Db["consentGiven"]).Where(g => S(g, "Who") == who).ToList();
                return Hs(list.Select(x =>
                {
                    var g = given.LastOrDefault(y => S(y, "ConsentCode") == S(x, "ConsentCode"));
                    return new { ConsentId = (int)x["ConsentId"], ConsentCode = S(x, "ConsentCode"), SiteCode = site, SubjectThai = S(x, "SubjectThai"), ContentThai = S(x, "ContentThai"),
                        UrlSystem = S(x, "UrlSystem"), ConsentStatusFlag = (bool?)g?["Flag"], ConsentStatus = g == null ? null : (bool)g["Flag"] ? "Y" : "N", StatusUser = who == null ? "G" : "U",
                        DataFile = new { FileName = S(x, "ConsentCode") + ".html", ContentType = "text/html", FileData = Encoding.UTF8.GetBytes(S(x, "Html")) } };
                }));
            });
            H("ConsentService/SentConsent", b =>
            {
                string code = V(b, "ConsentCode"), who = V(b, "NameId") ?? V(b, "AuthId");
                if (!Arr(Db["consentSites"]).Any(x => S(x, "ConsentCode") == code)) return Hs(new { ErrorMessage = "ไม่พบข้อมูล ConsentCode " + code });
                if (string.IsNullOrEmpty(who)) return Hs(new { ErrorMessage = "ไม่พบข้อมูลผู้ใช้งาน" });
                var id = List(Db, "consentGiven").Count + 1;
                List(Db, "consentGiven").Add(new JsonObject { ["Who"] = who, ["ConsentCode"] = code, ["Flag"] = V(b, "SentFlag") != "false", ["ConsentTransId"] = id, ["Date"] = DateTime.Now.ToString("s") });
                return Hs(new { ConsentTransId = id, ErrorMessage = (string)null });
            });

            H("GetCustomerConsentInfo", b => Hs(Cust(b)["CONSENTS"]));
            H("AddCustomerConsentInfo", b =>
            {
                var c = Cust(new JsonObject { ["id"] = V(b, "CustomerId") });
                var list = List(c, "CONSENTS");
                foreach (var x in Arr(b?["Consents"]))
                {
                    var e = Arr(list).FirstOrDefault(y => S(y, "CONSENT_TYPE") == S(x, "CONSENT_TYPE"));
                    if (e == null) list.Add(e = new JsonObject { ["CONSENT_TYPE"] = S(x, "CONSENT_TYPE") });
                    e["FLAG"] = S(x, "FLAG");
                    e["CHANNEL"] = V(b, "CHANNEL");
                    e["UPDATE_DT"] = DateTime.Now.ToString("s");
                }
                return Hs(Done());
            });

            H("GetCashlessPaperless", b =>
            {
                var c = Cust(b);
                c["CASHLESS_TOKEN"] = Guid.NewGuid().ToString("N");
                return HsOk(new { AccessToken = S(c, "CASHLESS_TOKEN") });
            });
        }
    }
}
