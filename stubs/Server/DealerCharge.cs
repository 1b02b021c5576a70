// Stand-in for the dealer's EV charging API: locations, tariff, free slots, bookings, pay-and-charge sessions (pay.dealer.example), history with receipts (CDRs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        IEnumerable<JsonObject> ChargeBookings => Arr(Dealer["chargeBookings"]);
        JsonObject ChargeLocation(string id) => Guid.TryParse(id, out var g) ? Arr(Dealer["chargeLocations"]).FirstOrDefault(l => Guid.Parse(S(l, "id")) == g) : null;
        static DateTime Start(JsonObject bk) => Dt(bk["appointmentStartDateTime"]).Value;
        static DateTime End(JsonObject bk) => Dt(bk["appointmentEndDateTime"]).Value;
        static string PayUrl(JsonObject bk) => S(bk, "status") == "Pending" && DateTime.Now >= Start(bk).AddMinutes(-15) && DateTime.Now < End(bk) ? "https://pay.dealer.example/pay/" + S(bk, "id") : null;
        JsonObject ChargeCar(JsonObject bk) => Users.SelectMany(u => Arr(u["purchases"])).First(p => S(p, "vehicleId") == S(bk, "vehicleId"));

        // The connector named in a request (any case; the location's first when none), else 400.
        static string Connector(JsonObject loc, string name) =>
            Arr(loc["chargers"]).SelectMany(c => Arr(c["connectors"])).Select(x => S(x, "standard")).FirstOrDefault(s => string.IsNullOrEmpty(name) || string.Equals(s, name, StringComparison.OrdinalIgnoreCase))
            ?? throw Bad($"{S(loc, "name")} has no {name} connector");

        // Moves a booking on with the clock: a pending one whose time has passed was missed, an ongoing one finishes at its end.
        void ChargeClock(JsonObject bk)
        {
            if (S(bk, "status") == "Pending" && End(bk) < DateTime.Now) bk["status"] = "Expired";
            if (S(bk, "status") == "Ongoing" && End(bk) < DateTime.Now) FinishCharge(bk, End(bk));
        }

        void FinishCharge(JsonObject bk, DateTime at)
        {
            var started = Dt(bk["sessionStarted"]) ?? Start(bk);
            var car = ChargeCar(bk)["details"];
            var power = Arr(ChargeLocation(S(bk, "locationId"))["chargers"]).Where(c => S(c, "evseName") == S(bk, "evseName")).SelectMany(c => Arr(c["connectors"]))
                .Where(x => S(x, "standard") == S(bk, "connectorType")).Select(x => N(x["maxElectricPower"]) ?? 0).FirstOrDefault();
            double hours = Math.Max(0, (at - started).TotalHours), price = N(Dealer["chargeTariff"]["pricePerkWh"]) ?? 0;
            double kwh = Math.Round(Math.Min(hours * Math.Min(power, N(car["maxChargeKw"]) ?? 7), (N(car["batteryKwh"]) ?? 60) * 0.9), 2);
            bk["status"] = "Completed";
            bk["cdr"] = new JsonObject
            {
                ["id"] = "CDR-" + NewId(), ["startDateTime"] = Iso(started), ["endDateTime"] = Iso(at), ["totalEnergy"] = kwh, ["totalTime"] = Math.Round(hours, 2),
                ["pricePerkWh"] = price, ["totalCost"] = Math.Round(kwh * price, 2), ["currency"] = S(Dealer["chargeTariff"], "currency")
            };
        }

        JsonObject ChargeView(JsonObject bk)
        {
            ChargeClock(bk);
            var o = (JsonObject)bk.DeepClone();
            foreach (var k in new[] { "userId", "cdr", "sessionId", "sessionStarted" }) o.Remove(k);
            o["locationName"] = S(ChargeLocation(S(bk, "locationId")), "name");
            o["registration"] = DisplayReg(ChargeCar(bk));
            o["payAndChargeUrl"] = PayUrl(bk) ?? "";
            return o;
        }

        // The free windows of each charger with the connector at the location on the day: within opening hours, from now on, around the live bookings.
        IEnumerable<(DateTime from, DateTime to, string evse)> FreeSlots(JsonObject loc, string connector, DateTime day, string except = null)
        {
            DateTime open = day.Date + TimeSpan.Parse(S(loc["openingHours"], "open"), CultureInfo.InvariantCulture), close = day.Date + TimeSpan.Parse(S(loc["openingHours"], "close"), CultureInfo.InvariantCulture);
            if (day.Date == DateTime.Today) open = new DateTime(Math.Max(open.Ticks, (DateTime.Now.Ticks / Quarter + 1) * Quarter));
            foreach (var ch in Arr(loc["chargers"]).Where(c => Arr(c["connectors"]).Any(x => S(x, "standard") == connector)))
            {
                var t = open;
                foreach (var bk in ChargeBookings.Where(x => S(x, "evseName") == S(ch, "evseName") && S(x, "id") != except && S(x, "status") is "Pending" or "Ongoing" && End(x) > open && Start(x) < close).OrderBy(Start))
                {
                    if (Start(bk) > t) yield return (t, Start(bk), S(ch, "evseName"));
                    if (End(bk) > t) t = End(bk);
                }
                if (close > t) yield return (t, close, S(ch, "evseName"));
            }
        }

        // A booking as sent (create or update), checked against the user's cars, the location and the free slots.
        JsonObject CheckBooking(JsonObject u, JsonNode b, string except)
        {
            var car = Car(u, Txt(b, "vehicleId"));
            if (S(car["details"], "fuelType") != "Electric") throw Bad("Only electric vehicles can be booked for charging");
            if (Norm(Txt(b, "registration")) != Norm(DisplayReg(car))) throw Bad("The registration does not match the vehicle");
            var loc = ChargeLocation(Txt(b, "locationId")) ?? throw Bad("Charge location not found");
            var start = Dt(F(b, "startDate")) ?? throw Bad("startDate is required");
            int minutes = (int)(N(F(b, "duration")) ?? 0);
            if (minutes < 15 || minutes > 240 || minutes % 15 != 0) throw Bad("duration must be 15 to 240 minutes, in steps of 15");
            if (start < DateTime.Now) throw Bad("The start time has passed");
            var con = Connector(loc, Txt(b, "connectorType"));
            var end = start.AddMinutes(minutes);
            var slot = FreeSlots(loc, con, start, except).FirstOrDefault(s => s.from <= start && end <= s.to);
            if (slot.evse == null) throw new HttpError(409, "This time is no longer available");
            return new JsonObject
            {
                ["userId"] = S(u, "id"), ["vehicleId"] = S(car, "vehicleId"), ["locationId"] = S(loc, "id"), ["evseName"] = slot.evse, ["connectorType"] = con, ["status"] = "Pending",
                ["appointmentStartDateTime"] = Iso(start), ["appointmentEndDateTime"] = Iso(end)
            };
        }

        void MapCharge()
        {
            JsonObject Mine(JsonObject u, HttpRequest r) => Guid.TryParse((string)r.RouteValues["id"], out var g)
                ? ChargeBookings.FirstOrDefault(x => S(x, "userId") == S(u, "id") && Guid.Parse(S(x, "id")) == g) ?? throw Missing("Booking not found") : throw Missing("Booking not found");
            IEnumerable<JsonObject> All(JsonObject u) => ChargeBookings.Where(x => S(x, "userId") == S(u, "id")).Select(x => { ChargeClock(x); return x; }).ToList();
            int Q(HttpRequest r, string k, int def) => int.TryParse(r.Query[k], out var v) ? v : def;

            D("GET", "/charge/tariff", (u, b, r) => Dealer["chargeTariff"]);
            D("GET", "/charge/locations", (u, b, r) => Dealer["chargeLocations"]);
            D("GET", "/charge/locations/{id}", (u, b, r) =>
            {
                var id = (string)r.RouteValues["id"];
                return ChargeLocation(id) ?? (int.TryParse(id, out var i) ? Arr(Dealer["chargeLocations"]).ElementAtOrDefault(i - 1) : null) ?? throw Missing("Charge location not found");
            });
            D("GET", "/charge/locations/{locationId}/availability", (u, b, r) =>
            {
                var loc = ChargeLocation((string)r.RouteValues["locationId"]) ?? throw Missing("Charge location not found");
                if (!DateTime.TryParseExact(r.Query["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)) throw Bad("date must be yyyy-MM-dd");
                var slots = FreeSlots(loc, Connector(loc, r.Query["connectorType"]), day).Select(s => (s.from, s.to)).Distinct().OrderBy(s => s.from);
                return new JsonObject { ["availableSlots"] = JA(slots.Select(s => new JsonObject { ["startTime"] = Iso(s.from), ["duration"] = (int)(s.to - s.from).TotalMinutes })) };
            });
            D("GET", "/charge/location-history", (u, b, r) => JA(All(u).Where(x => S(x, "status") != "Cancelled").OrderByDescending(Start).Select(x => S(x, "locationId")).Distinct()
                .Take(Q(r, "numberOfLocations", 3)).Select(id => Copy(ChargeLocation(id)))));
            D("GET", "/charge/bookings", (u, b, r) => JA(All(u).Where(x => S(x, "status") is not ("Cancelled" or "Completed") && End(x) >= DateTime.Today).OrderBy(Start).Select(ChargeView)));
            D("GET", "/charge/bookings/{id}", (u, b, r) =>
            {
                var bk = Mine(u, r);
                ChargeClock(bk);
                string session = r.Query["sessionId"];
                if (!string.IsNullOrEmpty(session))
                {
                    if (session != S(bk, "sessionId")) throw Bad("Unknown charging session");
                    if (S(bk, "status") == "Pending") { bk["status"] = "Ongoing"; bk["sessionStarted"] = Iso(DateTime.Now); }
                }
                return ChargeView(bk);
            });
            D("POST", "/charge/bookings", (u, b, r) =>
            {
                var bk = CheckBooking(u, b, null);
                var id = Guid.NewGuid().ToString();
                bk["id"] = id;
                List(Dealer, "chargeBookings").Add(bk);
                return id;
            });
            D("PUT", "/charge/bookings/{id}", (u, b, r) =>
            {
                var bk = Mine(u, r);
                if (S(bk, "status") != "Pending" || Start(bk) < DateTime.Now.AddMinutes(30)) throw new HttpError(409, "This booking can no longer be edited");
                foreach (var p in CheckBooking(u, b, S(bk, "id"))) bk[p.Key] = p.Value?.DeepClone();
                return null;
            });
            D("DELETE", "/charge/bookings/{id}", (u, b, r) =>
            {
                var bk = Mine(u, r);
                ChargeClock(bk);
                if (S(bk, "status") != "Pending") throw new HttpError(409, "Only a booking that has not started can be cancelled");
                bk["status"] = "Cancelled";
                return null;
            });
            D("POST", "/charge/bookings/{id}/stop", (u, b, r) =>
            {
                var bk = Mine(u, r);
                ChargeClock(bk);
                if (S(bk, "status") != "Ongoing") throw new HttpError(409, "This charging session is not running");
                FinishCharge(bk, DateTime.Now);
                return null;
            });
            D("GET", "/charge/booking-history", (u, b, r) =>
            {
                int page = Math.Max(1, Q(r, "pageNumber", 1)), per = Math.Max(1, Q(r, "numberPerPage", 10));
                return JA(All(u).Where(x => S(x, "status") is "Completed" or "Expired").OrderByDescending(Start).Skip((int)Math.Min(int.MaxValue, (page - 1L) * per)).Take(per)
                    .Select(x => new JsonObject { ["booking"] = ChargeView(x), ["cdr"] = Copy(x["cdr"]) }));
            });

            // The pay-and-charge pages the app opens in a web view: paying starts a session and lands on /pay/session/{booking}/{session}.
            app.MapGet("/pay.dealer.example/pay/{id}", (string id) =>
            {
                lock (Dealer)
                {
                    var bk = ChargeBookings.FirstOrDefault(x => S(x, "id") == id);
                    if (bk == null || PayUrl(bk) == null) return Web("Payment unavailable", "<p>This charging session cannot be paid for now.</p>", 404);
                    bk["sessionId"] ??= NewId();
                    return Results.Redirect($"/pay.dealer.example/pay/session/{id}/{bk["sessionId"]}");
                }
            });
            app.MapGet("/pay.dealer.example/pay/session/{id}/{session}", (string id, string session) =>
            {
                lock (Dealer)
                {
                    var bk = ChargeBookings.FirstOrDefault(x => S(x, "id") == id && S(x, "sessionId") == session);
                    return bk == null ? Web("Session not found", "", 404) : Web("Payment accepted", $"<p>Plug in at {S(bk, "evseName")} to start charging.</p>");
                }
            });
        }
    }
}
