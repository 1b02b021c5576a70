// Stand-in for the car dealer's mobile gateway (the MAUI app's API): cars, MOT, servicing, finance, gifts, branches, notifications, account, support.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public class HttpError(int code, string message) : Exception(message) { public int Code { get; } = code; }

    public partial class Server
    {
        const string DG = "/mobile.dealer.example/mobile-gateway";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex RelDate = new(@"^@([+-]\d+)([hdmy])(?: (\d\d:\d\d))?$");
        JsonObject Dealer;

        // dealer.json beside the data file (else beside the program); "@+3d", "@-2m 09:30", "@+2h" become dates relative to now (hours from the current quarter hour).
        static JsonObject LoadDealer(string dataFile)
        {
            var f = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"))), "dealer.json");
            var d = JsonNode.Parse(File.ReadAllText(File.Exists(f) ? f : Path.Combine(AppContext.BaseDirectory, "dealer.json"))).AsObject();
            Relative(d);
            return d;
        }
        static void Relative(JsonNode n)
        {
            JsonNode R(JsonNode v)
            {
                if (v is not JsonValue jv || !jv.TryGetValue(out string s) || RelDate.Match(s) is not { Success: true } m) { Relative(v); return null; }
                int k = int.Parse(m.Groups[1].Value);
                var t = DateTime.Today;
                var d = m.Groups[2].Value switch { "h" => new DateTime(DateTime.Now.AddHours(k).Ticks / Quarter * Quarter), "d" => t.AddDays(k), "m" => t.AddMonths(k), _ => t.AddYears(k) };
                return Iso(m.Groups[3].Success ? d.Date + TimeSpan.Parse(m.Groups[3].Value, Inv) : d);
            }
            if (n is JsonObject o) foreach (var k in o.Select(p => p.Key).ToList()) { if (R(o[k]) is { } r) o[k] = r; }
            if (n is JsonArray a) for (int i = 0; i < a.Count; i++) if (R(a[i]) is { } r) a[i] = r;
        }
        const long Quarter = TimeSpan.TicksPerMinute * 15;
        static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", Inv);
        static DateTime? Dt(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) && DateTime.TryParse(s, Inv, DateTimeStyles.None, out var d) ? d : null;
        static double? N(JsonNode n) => double.TryParse(n?.ToString(), NumberStyles.Float, Inv, out var d) ? d : null;
        static int Months(DateTime from, DateTime to) => (to.Year - from.Year) * 12 + to.Month - from.Month - (to.Day < from.Day ? 1 : 0);
        static JsonNode F(JsonNode b, string k) => b is JsonObject o ? o.FirstOrDefault(p => string.Equals(p.Key, k, StringComparison.OrdinalIgnoreCase)).Value : null;
        static string Txt(JsonNode b, string k) => F(b, k) is JsonValue v ? v.ToString() : null;
        static string Norm(string reg) => reg?.Replace(" ", "").ToUpperInvariant();
        static HttpError Bad(string m) => new(400, m);
        static HttpError Missing(string m) => new(404, m);
        static JsonArray JA(IEnumerable<JsonNode> xs) => new(xs.ToArray());
        static JsonNode Copy(JsonNode n) => n?.DeepClone();
        static void Merge(JsonObject to, JsonObject from)
        {
            foreach (var (k, v) in from.ToList()) if (v is JsonObject o && to[k] is JsonObject t) Merge(t, o); else to[k] = Copy(v);
        }

        IEnumerable<JsonObject> Users => Arr(Dealer["users"]);
        static IEnumerable<JsonObject> Cars(JsonObject u) => Arr(u["purchases"]).Where(p => (bool?)p["archived"] != true);
        static JsonObject Car(JsonObject u, string id) => Guid.TryParse(id, out var g) ? Cars(u).FirstOrDefault(p => Guid.Parse(S(p, "vehicleId")) == g) ?? throw Missing("Vehicle not found") : throw Bad("A vehicle id is required");
        static JsonObject CarByOrder(JsonObject u, JsonNode b) => Cars(u).FirstOrDefault(p => N(p["orderId"]) == N(F(b, "smoOrderId"))) ?? throw Missing("Order not found");
        static JsonObject CarByReg(JsonObject u, string reg) => Cars(u).FirstOrDefault(p => Norm(S(p, "registration")) == Norm(reg) || Norm(S(p, "privateRegistration")) == Norm(reg));
        static string DisplayReg(JsonObject p) => S(p, "privateRegistration") ?? S(p, "registration");
        static JsonObject Branch(JsonObject d, string id) => Arr(d["branches"]).FirstOrDefault(x => S(x, "id") == id);

        // A gateway route: the JSON body, the user of the bearer token (401 without one unless optional), errors as {message} with their status.
        void D(string verb, string path, Func<JsonObject, JsonNode, HttpRequest, object> f, bool optional = false) =>
            app.MapMethods(DG + path, new[] { verb }, async (HttpContext c) =>
            {
                JsonNode b = null;
                try { b = await JsonNode.ParseAsync(c.Request.Body); } catch { }
                var h = c.Request.Headers.Authorization.ToString();
                lock (Dealer) try
                {
                    var user = h.StartsWith("Bearer ") ? TokenUser(h[7..].Trim()) : null;
                    if (user == null && (!optional || h.Length > 0)) return J(new { message = "Unauthorized" }, 401);
                    return f(user, b, c.Request) switch { IResult r => r, null => Results.NoContent(), var o => J(o) };
                }
                catch (HttpError e) { return J(new { message = e.Message }, e.Code); }
            });

        // A car as the dashboard carries it: the stored facts plus what follows from them today.
        JsonObject PurchaseView(JsonObject p)
        {
            var o = (JsonObject)p.DeepClone();
            o.Remove("mot"); o.Remove("valuation");
            o["displayRegistration"] = DisplayReg(p);
            double miles = N(p["reportedMileage"]) ?? 0;
            if (o["servicing"] is JsonObject s)
            {
                var due = (Dt(s["lastServiceDate"]) ?? Dt(p["firstRegistered"]) ?? Dt(p["purchaseDate"]).Value).AddMonths((int)N(s["serviceInterval"]));
                var dueMiles = (N(s["lastServiceMileage"]) ?? 0) + (N(s["serviceMilesInterval"]) ?? 0);
                int months = Months(DateTime.Today, due);
                s["dueDate"] = Iso(due); s["dueMileage"] = (int)dueMiles; s["serviceDueInMonths"] = months; s["serviceDueInMiles"] = dueMiles - miles;
                s["serviceStatus"] = due < DateTime.Today || dueMiles <= miles ? "OverDue" : months <= 1 || dueMiles - miles <= 1000 ? "DueSoon" : "NotDue";
            }
            if (o["finance"] is JsonObject f && Dt(f["startDate"]) is DateTime start)
            {
                int term = (int)(N(f["term"]) ?? 0), cur = Math.Clamp(Months(start, DateTime.Today), 0, term);
                f["currentFinanceMonth"] = cur;
                f["nextPayment"] = cur < term && (bool?)f["financeComplete"] != true ? Iso(start.AddMonths(cur + 1)) : null;
                if (f["mileage"] is JsonObject m) m["reported"] = miles;
            }
            return o;
        }

        JsonObject BookingView(JsonObject u, JsonObject bk)
        {
            var o = (JsonObject)bk.DeepClone();
            var p = Cars(u).FirstOrDefault(x => S(x, "vehicleId") == S(bk, "vehicleId"));
            var br = Branch(Dealer, S(bk, "dmsBranchId"));
            o["registrationNumber"] = p == null ? null : DisplayReg(p);
            o["branchName"] = S(br, "name"); o["branchPostcode"] = S(br, "postcode"); o["branchAddress"] = S(br, "formattedAddress"); o["branchPhoneNumber"] = S(br, "phoneNumber");
            return o;
        }

        void MapDealer()
        {
            MapDealerAuth();
            MapCharge();
            app.MapGet("/_stub/dealer", () => { lock (Dealer) return J(Dealer); });
            // The operator's console: merges the posted JSON into the data (objects key by key, other values replaced), e.g. {"auth0":{"tokenLifetime":300}}.
            app.MapMethods("/_stub/dealer", new[] { "PATCH" }, async (HttpContext c) =>
            {
                var b = (await JsonNode.ParseAsync(c.Request.Body)).AsObject();
                lock (Dealer) { Merge(Dealer, b); return J(Dealer); }
            });

            D("GET", "/dashboard", (u, b, r) => new JsonObject
            {
                ["name"] = new JsonObject { ["first"] = S(u, "firstName"), ["last"] = S(u, "lastName") },
                ["purchases"] = JA(Cars(u).Select(PurchaseView)),
                ["pendingOrders"] = Copy(u["pendingOrders"]),
                ["rewards"] = Copy(Dealer["rewards"]),
                ["competitions"] = Copy(Dealer["competitions"]),
                ["bookings"] = JA(Arr(u["bookings"]).Where(x => Cars(u).Any(p => S(p, "vehicleId") == S(x, "vehicleId"))).Select(x => BookingView(u, x))),
                ["promotions"] = Copy(Dealer["promotions"]),
                ["giftSelection"] = new JsonObject { ["orders"] = Copy(u["giftOrders"]), ["options"] = Copy(Dealer["giftOptions"]) }
            });
            D("GET", "/vehicles/{registration}/mot", (u, b, r) =>
            {
                var reg = Norm((string)r.RouteValues["registration"]);
                var p = CarByReg(u, reg);
                if (p?["mot"] == null) throw Missing("No MOT record found for " + reg);
                var due = Dt(p["mot"]["dueDate"]).Value;
                int months = Months(DateTime.Today, due);
                bool booked = Arr(u["bookings"]).Any(x => S(x, "vehicleId") == S(p, "vehicleId") && S(x, "serviceType") is "Mot" or "ServiceAndMot" && S(x, "status") == "Booked" && Dt(x["appointmentDateTime"]) > DateTime.Now);
                return new JsonObject
                {
                    ["registration"] = reg, ["motTestDueDate"] = Iso(due), ["motMonthsRemaining"] = months,
                    ["motStatus"] = booked ? "Booked" : due < DateTime.Today ? "OverDue" : months <= 2 ? "DueSoon" : months > 12 ? "LongNotDue" : "NotDue",
                    ["motTests"] = Copy(p["mot"]["tests"])
                };
            });
            D("GET", "/branches", (u, b, r) => Dealer["branches"], true);
            D("POST", "/vehicles/mileage", (u, b, r) =>
            {
                var p = Car(u, Txt(b, "vehicleId"));
                var m = N(F(b, "mileage")) ?? throw Bad("Please enter your mileage");
                if (m < Math.Max(N(p["initialMileage"]) ?? 0, N(p["servicing"]?["lastServiceMileage"]) ?? 0) || m > 999999) throw Bad("The mileage is lower than an earlier reading");
                p["reportedMileage"] = Math.Round(m); p["reportedMileageDate"] = Iso(DateTime.Now);
                return null;
            });
            D("POST", "/vehicles/services", (u, b, r) =>
            {
                var p = Car(u, Txt(b, "vehicleId"));
                var d = Dt(F(b, "dateServiced")) ?? throw Bad("Please enter the service date");
                if (d.Date > DateTime.Today) throw Bad("The service date cannot be in the future");
                var text = Txt(b, "mileageAtService");
                double? m = string.IsNullOrWhiteSpace(text) ? null : N(F(b, "mileageAtService")) is double x and >= 0 ? x : throw Bad("Please enter a valid mileage");
                var s = (JsonObject)p["servicing"];
                string source = Txt(b, "source") ?? "Mobile";
                List(s, "userServiceEntries").Add(new JsonObject { ["dateServiced"] = Iso(d.Date), ["source"] = source, ["mileage"] = m });
                if (d.Date >= (Dt(s["lastServiceDate"]) ?? DateTime.MinValue)) { s["lastServiceDate"] = Iso(d.Date); s["lastServiceMileage"] = m ?? N(s["lastServiceMileage"]); }
                if (m > (N(p["reportedMileage"]) ?? 0)) { p["reportedMileage"] = m; p["reportedMileageDate"] = Iso(DateTime.Now); }
                if (source == "BookingPrompt")
                    foreach (var k in Arr(u["bookings"]).Where(x => S(x, "vehicleId") == S(p, "vehicleId") && (bool?)x["showPrompt"] == true)) { k["showPrompt"] = false; k["status"] = "Completed"; }
                return null;
            });
            D("POST", "/vehicles/archive", (u, b, r) => { CarByOrder(u, b)["archived"] = true; return null; });
            D("POST", "/finance/complete", (u, b, r) =>
            {
                var f = CarByOrder(u, b)["finance"] as JsonObject;
                if (f == null || S(f, "type") == "Cash") throw Bad("There is no finance agreement on this order");
                if ((bool?)f["financeComplete"] == true) throw new HttpError(409, "This finance agreement is already settled");
                var d = Dt(F(b, "dateCompleted")) ?? DateTime.Today;
                if (d.Date > DateTime.Today) throw Bad("The settlement date cannot be in the future");
                f["financeComplete"] = true; f["dateFinanceComplete"] = Iso(d.Date);
                return null;
            });
            D("POST", "/gifts/selection", (u, b, r) =>
            {
                var o = Arr(u["giftOrders"]).FirstOrDefault(x => N(x["smoOrderId"]) == N(F(b, "smoOrderId"))) ?? throw Missing("Order not found");
                if (o["redemptionDate"] != null) throw new HttpError(409, "A gift has already been chosen for this order");
                var g = Arr(Dealer["giftOptions"]).FirstOrDefault(x => N(x["id"]) == N(F(b, "giftSelectionItemId")) && (bool)x["active"]) ?? throw Bad("This gift is not available");
                o["giftSelectionItemId"] = (int)N(g["id"]); o["redemptionDate"] = Iso(DateTime.Now);
                return null;
            });
            D("PUT", "/vehicles/registration", (u, b, r) =>
            {
                var p = Car(u, Txt(b, "vehicleId"));
                var reg = Norm(Txt(b, "privateRegistration"));
                if (reg == null || !Regex.IsMatch(reg, @"^(?=.*[A-Z])(?=.*\d)[A-Z0-9]{2,7}$")) throw Bad("Please enter a valid registration");
                if (Users.SelectMany(Cars).Any(x => x != p && (Norm(S(x, "registration")) == reg || Norm(S(x, "privateRegistration")) == reg))) throw new HttpError(409, "This registration is already in use");
                p["privateRegistration"] = reg == Norm(S(p, "registration")) ? null : reg;
                return null;
            });
            foreach (var (path, key) in new[] { ("tax", "taxDue"), ("insurance", "insuranceRenewal") })
                D("PUT", "/vehicles/reminders/" + path, (u, b, r) =>
                {
                    var p = Car(u, Txt(b, "vehicleId"));
                    var d = Dt(F(b, key == "taxDue" ? "dueDate" : "renewDate"));
                    if (d?.Date < DateTime.Today) throw Bad("The date cannot be in the past");
                    p["insurance"][key] = d == null ? null : Iso(d.Value.Date);
                    return null;
                });

            // Notifications and their settings.
            D("PUT", "/notifications/installations", (u, b, r) =>
            {
                var keys = new[] { "installationId", "platform", "deviceToken", "appVersion" };
                if (keys.Any(k => string.IsNullOrWhiteSpace(Txt(b, k)))) throw Bad("installationId, platform, deviceToken and appVersion are required");
                var id = Txt(b, "installationId");
                foreach (var l in Users.Select(x => List(x, "installations"))) foreach (var i in l.Where(i => S(i, "installationId") == id).ToList()) l.Remove(i);
                List(u, "installations").Add(new JsonObject(keys.Select(k => KeyValuePair.Create(k, (JsonNode)Txt(b, k)))));
                return Results.Text(id);
            });
            // The app deletes its installation as it signs out, after it has dropped its tokens: the installation's id is enough.
            D("DELETE", "/notifications/installations/{installationId}", (u, b, r) =>
            {
                var l = (u == null ? Users : new[] { u }).Select(x => List(x, "installations")).FirstOrDefault(l => l.Any(x => S(x, "installationId") == (string)r.RouteValues["installationId"]))
                    ?? throw Missing("Installation not found");
                l.Remove(l.First(x => S(x, "installationId") == (string)r.RouteValues["installationId"]));
                return null;
            }, true);
            D("POST", "/notifications/sync", (u, b, r) =>
            {
                var since = DateTime.TryParse(Txt(b, "lastSync"), Inv, DateTimeStyles.AdjustToUniversal, out var l) ? l : DateTime.MinValue;
                return JA(Arr(u["notifications"]).Where(n => Dt(n["createdOn"]).Value.ToUniversalTime() > since).Select(n => n.DeepClone()));
            });
            D("DELETE", "/notifications", (u, b, r) => { List(u, "notifications").Clear(); return null; });
            JsonObject Note(JsonObject u, HttpRequest r) => Arr(u["notifications"]).FirstOrDefault(n => S(n, "id") == (string)r.RouteValues["notificationId"]) ?? throw Missing("Notification not found");
            int Unread(JsonObject u) => Arr(u["notifications"]).Count(n => (bool?)n["hasBeenRead"] != true);
            D("DELETE", "/notifications/{notificationId:int}", (u, b, r) => { List(u, "notifications").Remove(Note(u, r)); return null; });
            D("PUT", "/notifications/{notificationId:int}/read", (u, b, r) => { Note(u, r)["hasBeenRead"] = true; return Unread(u); });
            D("GET", "/notifications/unread-count", (u, b, r) => Unread(u));
            D("GET", "/notifications/settings", (u, b, r) => u["notificationSettings"]);
            var kinds = new Dictionary<string, (string key, string field, int[] days)>
            {
                ["mileage"] = ("mileageNotification", "updateMileage", new[] { 30, 90 }), ["mot"] = ("motNotification", "motDue", new[] { 30, 60, 90 }),
                ["servicing"] = ("servicingNotification", "servicingDue", new[] { 30, 60, 90 }), ["insurance"] = ("insuranceRenewalNotification", "insuranceRenewal", new[] { 30, 60 }),
                ["road-tax"] = ("taxNotification", "taxDue", new[] { 30, 60 }), ["marketing"] = ("marketingNotification", "marketing", null)
            };
            D("PUT", "/notifications/settings/{kind}", (u, b, r) =>
            {
                if (!kinds.TryGetValue((string)r.RouteValues["kind"], out var k)) throw Missing("Unknown setting");
                if (!bool.TryParse(Txt(b, k.key), out var on)) throw Bad(k.key + " must be True or False");
                var s = u["notificationSettings"];
                if (k.days != null)
                {
                    if (!int.TryParse(Txt(b, "reminderDuration"), out var days) || !k.days.Contains(days)) throw Bad("reminderDuration must be one of " + string.Join(", ", k.days));
                    s[k.field + "DaysToRemind"] = days;
                }
                s[k.field] = on;
                return null;
            });

            // Account: a password reset link by e-mail (the outbox is /_stub/dealer "mail").
            D("POST", "/user/change-password", (u, b, r) => { SendReset(u); return null; });
            D("POST", "/user/forgot-password", (u, b, r) =>
            {
                if (Txt(b, "confirm") != S(Dealer, "forgotPasswordConfirmKey")) throw Bad("Invalid request");
                var email = Txt(b, "email")?.Trim();
                if (email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw Bad("Please enter a valid email address");
                if (Users.FirstOrDefault(x => string.Equals(S(x, "email"), email, StringComparison.OrdinalIgnoreCase)) is { } x) SendReset(x);
                return null;
            }, true);
            D("POST", "/support", (u, b, r) =>
            {
                foreach (var k in new[] { "customerName", "emailAddress", "issueType" })
                    if (string.IsNullOrWhiteSpace(Txt(b, k))) throw Bad(k + " is required");
                var t = (JsonObject)b.DeepClone();
                t["reference"] = "SR-" + NewId(); t["received"] = Iso(DateTime.Now); t["userEmail"] = S(u, "email");
                List(Dealer, "support").Add(t);
                return new { reference = S(t, "reference") };
            }, true);
            D("POST", "/valuations", (u, b, r) =>
            {
                var p = CarByReg(u, Txt(b, "registration")) ?? throw Missing("Vehicle not found");
                var v = p["valuation"] ?? throw Missing("We cannot value this vehicle at the moment");
                var miles = N(F(b, "mileage")) ?? 0;
                if (miles <= 0 || miles > 999999) throw Bad("Please enter a valid mileage");
                var before = Math.Max(0, Math.Floor(((N(v["baseValue"]) ?? 0) - (miles - (N(v["baseMileage"]) ?? 0)) * (N(v["perMile"]) ?? 0)) / 25) * 25);
                bool promo = Dt(v["promotionStart"]) <= DateTime.Now && DateTime.Today <= Dt(v["promotionEnd"]);
                double bonus = promo ? N(v["promotionalBonus"]) ?? 0 : 0;
                return new JsonObject
                {
                    ["result"] = new JsonObject
                    {
                        ["valuation"] = before + bonus, ["valuationBeforePromotion"] = before, ["promotionAppliedToValuation"] = promo, ["promotionalBonus"] = bonus,
                        ["promotionalCode"] = promo ? S(v, "promotionalCode") : null, ["promotionStartDate"] = promo ? S(v, "promotionStart") : null, ["promotionEndDate"] = promo ? S(v, "promotionEnd") : null,
                        ["appraisalSessionId"] = Guid.NewGuid().ToString(), ["valuationValidUntil"] = Iso(DateTime.Today.AddDays(7)), ["mileageUsedForValuation"] = miles,
                        ["campaignTermsConditionsUrl"] = "https://www.selnevo.com/sell-your-car/terms", ["valuationsAssumptionsUrl"] = "https://www.selnevo.com/sell-your-car/assumptions"
                    }
                };
            });
            D("GET", "/sales-agreements/{orderId}", (u, b, r) =>
            {
                var p = CarByOrder(u, new JsonObject { ["smoOrderId"] = (string)r.RouteValues["orderId"] });
                var f = p["finance"];
                return Results.File(Pdf("Example Motors - Sales Agreement", $"Order number: {p["orderId"]}", $"Customer: {S(u, "firstName")} {S(u, "lastName")} ({S(u, "email")})",
                    $"Vehicle: {S(p["details"], "make")} {S(p["details"], "model")} {S(p["details"], "variant")}", $"Registration: {S(p, "registration")}",
                    $"Purchase date: {Dt(p["purchaseDate"]):dd/MM/yyyy}", $"Cash price: GBP {N(f?["price"]?["cash"]):0.00}  Deal price: GBP {N(f?["price"]?["deal"]):0.00}",
                    $"Deposit: GBP {N(f?["deposit"]):0.00}", $"Finance: {S(f, "type")} over {f?["term"]} months at GBP {N(f?["monthlyPayment"]):0.00} a month ({S(f, "provider")})",
                    "Add-ons: " + string.Join(", ", Arr(p["addOns"]).Select(a => S(a, "name")))), "application/pdf", $"sales-agreement-{p["orderId"]}.pdf");
            });
            D("POST", "/vehicles/image-search", (u, b, r) =>
            {
                byte[] img;
                try { img = Convert.FromBase64String(Txt(b, "imageData") ?? ""); } catch (FormatException) { throw Bad("imageData must be base64"); }
                using var bmp = img.Length > 3 && img[0] == 0xFF && img[1] == 0xD8 ? SkiaSharp.SKBitmap.Decode(img) : null;
                if (bmp == null) throw Bad("imageData must be a JPEG image");
                // The plate reader stands in as a barcode reader: the registration is read from a barcode in the photo.
                var format = bmp.ColorType == SkiaSharp.SKColorType.Rgba8888 ? ZXing.RGBLuminanceSource.BitmapFormat.RGBA32 : ZXing.RGBLuminanceSource.BitmapFormat.BGRA32;
                var reg = Norm(new ZXing.BarcodeReaderGeneric { AutoRotate = true, Options = { TryHarder = true } }.Decode(new ZXing.RGBLuminanceSource(bmp.Bytes, bmp.Width, bmp.Height, format))?.Text);
                var car = Arr(Dealer["stock"]).FirstOrDefault(x => reg != null && Norm(S(x, "registration")) == reg);
                return new { success = car != null, redirectUrl = S(car, "url"), errorMessage = car == null ? "We couldn't find a car for sale with that registration" : null };
            }, true);
        }
    }
}
