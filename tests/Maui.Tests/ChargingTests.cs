// EV charging in the MAUI app — My charge, booking a charge, editing and cancelling, today's charge, the history and receipts.
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

namespace Maui.Tests;

public class ChargingTests
{
    const string Today = "e1b2c3d4-5f60-4a71-8b92-a3b4c5d6e701", York = "e1b2c3d4-5f60-4a71-8b92-a3b4c5d6e702", Sheffield = "e1b2c3d4-5f60-4a71-8b92-a3b4c5d6e706";
    static readonly HttpClient Http = new(new HttpClientHandler { AllowAutoRedirect = false });

    static JsonObject Booking(string id) => MauiSession.Dealer()["chargeBookings"]!.AsArray().Select(b => b!.AsObject()).First(b => (string)b["id"]! == id);

    /// <summary>Changes a booking on the server, as the operator's console does (`PATCH /_stub/dealer`).</summary>
    static void Change(string id, Action<JsonObject> change)
    {
        var bookings = MauiSession.Dealer()["chargeBookings"]!.AsArray();
        change(bookings.First(b => (string)b!["id"]! == id)!.AsObject());
        Assert.True(Http.Send(new HttpRequestMessage(HttpMethod.Patch, MauiSession.Url + "/_stub/dealer")
        {
            Content = new StringContent(new JsonObject { ["chargeBookings"] = bookings.DeepClone() }.ToJsonString(), System.Text.Encoding.UTF8, "application/json"),
        }).IsSuccessStatusCode);
    }

    static void MoveToday(DateTime start, DateTime end) => Change(Today, b =>
    {
        b["appointmentStartDateTime"] = start.ToString("s");
        b["appointmentEndDateTime"] = end.ToString("s");
    });

    static string Day(int days, string format = "dd/MM/yyyy") => DateTime.Today.AddDays(days).ToString(format);

    /// <summary>Logs in as alex and opens My charge from the bell's "Charging booked" notification.</summary>
    static MauiSession MyCharge()
    {
        var app = new MauiSession();
        app.LogIn();
        app.Run("tap ToolbarItem", "tap Charging booked", "wait 1");
        return app;
    }

    [Fact]
    public void My_charge_shows_the_servers_tariff_bookings_and_chargers_and_a_chargers_info()
    {
        using var app = new MauiSession();
        app.LogIn();
        var screen = app.Run("select carouselCollectionView 1", "wait 3", "tap Cancel", "tap ToolbarItem", "tap Charging booked", "wait 1");
        Assert.Contains("Charging costs £0.55 per kWh", screen);
        Assert.Contains("Today's charge", screen);
        Assert.Contains("CanBeStarted", screen);
        Assert.Contains("Button [tap] \"Start charging\"", screen);
        Assert.Contains("Button [tap] \"Directions\"", screen);
        foreach (var other in new[] { "Edit", "Stop charging", "View receipt", "Submit feedback" }) Assert.DoesNotContain($"\"{other}\"", screen);
        Assert.Contains($"{Day(3)} 10:00", screen);
        Assert.Contains($"{Day(4)} 17:00", screen);
        Assert.Contains("View more", screen);
        Assert.Contains("Pin [tap] \"Example Motors York\"", screen);

        Change(Sheffield, b => b["status"] = "Cancelled"); // cancelled elsewhere: the pull shows it gone
        Assert.DoesNotContain($"{Day(4)} 17:00", app.Run("pull", "wait 1"));

        screen = app.Run("tap Pin[2]", "wait 1");
        Assert.Contains("Find a new charger", screen);
        Assert.Contains("Clifton Moor Retail Park, York", screen);
        Assert.Contains("CHAdeMO", screen);
        Assert.Contains("Book a charge", screen);
        Assert.Contains("[phone] browser", app.Run("tap Charging guide"));
    }

    [Fact]
    public void Booking_a_charge_offers_the_chargers_free_times_and_the_server_stores_it()
    {
        using var app = MyCharge();
        app.Run("tap Book a charge", "tap Select a car", "tap EV24NRO", "tap Select a charger");
        app.Run("tap Example Motors York", "tap Select a date and time");
        var screen = app.Run("tap " + Day(3, "ddd dd MMM"), "wait 1");
        Assert.Contains("Free from 08:00", screen);
        Assert.Contains("for 120 minutes", screen);
        Assert.Contains("Free from 11:30", screen);

        Assert.Contains("This slot is not available", app.Run("type TimePicker 10:00", "tap 60 minutes", "tap Confirm"));
        Assert.Contains($"{Day(3)} 12:00", app.Run("type TimePicker 12:00", "tap Confirm"));
        Assert.Contains("Booking created", app.Run("tap Confirm booking"));

        var stored = MauiSession.Dealer()["chargeBookings"]!.AsArray().Last()!;
        Assert.Equal($"{DateTime.Today.AddDays(3):yyyy-MM-dd}T12:00:00", (string)stored["appointmentStartDateTime"]!);
        Assert.Equal("YRK-01", (string)stored["evseName"]!);
    }

    [Fact]
    public void Closing_halfway_asks_and_a_car_that_isnt_electric_is_refused()
    {
        using var app = MyCharge();
        app.Run("tap Book a charge", "tap Select a car", "tap LD19KFM", "tap Select a charger", "tap Example Motors Leeds");
        Assert.Contains("Select a date and time", app.Run("tap Select a date and time", "tap Close"));
        Assert.Contains("You will lose your progress", app.Run("tap Close"));
        app.Run("tap Go back", "tap Select a date and time", "tap " + Day(2, "ddd dd MMM"), "type TimePicker 09:00", "tap Confirm");
        Assert.Contains("Unable to create session", app.Run("tap Confirm booking"));

        Assert.Contains("Your bookings", app.Run("tap Close", "tap Cancel booking"));
        Assert.Equal(8, MauiSession.Dealer()["chargeBookings"]!.AsArray().Count);
    }

    [Fact]
    public void Bookings_are_edited_and_cancelled_on_the_server()
    {
        using var app = MyCharge();
        var screen = app.Run("tap View more", "wait 1");
        Assert.Contains("My booked sessions", screen);
        Assert.Contains("Example Motors Sheffield", screen);

        Assert.Contains("can no longer be edited", app.Run("tap Example Motors Leeds"));
        app.Run("tap OK", "tap Example Motors York", "tap " + $"{Day(3)} 10:00", "wait 1", "type TimePicker 14:00", "tap Confirm");
        Assert.Contains("Booking updated", app.Run("tap Confirm booking"));
        Assert.Equal($"{DateTime.Today.AddDays(3):yyyy-MM-dd}T14:00:00", (string)Booking(York)["appointmentStartDateTime"]!);

        screen = app.Run("tap Example Motors Sheffield", "tap Cancel session", "tap Yes, cancel session", "wait 1");
        Assert.DoesNotContain("Example Motors Sheffield", screen);
        Assert.Equal("Cancelled", (string)Booking(Sheffield)["status"]!);
    }

    [Fact]
    public void Todays_charge_is_paid_started_and_stopped_and_feedback_is_sent()
    {
        using var app = MyCharge();
        var screen = app.Run("tap Start charging");
        var payPage = MauiSession.Url + "/pay.dealer.example/pay/" + Today;
        Assert.Contains($"WebView \"{payPage}\"", screen);

        var returnAddress = Http.GetAsync(payPage).Result.Headers.Location!.ToString();
        screen = app.Run("browse " + MauiSession.Url + returnAddress, "wait 1");
        Assert.Contains("InProgress", screen);
        Assert.Contains("Button [tap] \"Stop charging\"", screen);
        foreach (var other in new[] { "Start charging", "Directions", "View receipt", "Submit feedback" }) Assert.DoesNotContain($"\"{other}\"", screen);
        Assert.Equal("Ongoing", (string)Booking(Today)["status"]!);

        Assert.Contains("Are you sure you want to end your charging session?", app.Run("tap Stop charging"));
        Assert.Contains("Session complete", app.Run("tap Yes, end charging session"));
        Assert.Equal("Completed", (string)Booking(Today)["status"]!);

        screen = app.Run("tap OK");
        Assert.Contains("Finished", screen);
        Assert.Contains("Button [tap] \"View receipt\"", screen);
        foreach (var other in new[] { "Start charging", "Stop charging", "I forgot about this session", "Submit feedback" }) Assert.DoesNotContain($"\"{other}\"", screen);
    }

    [Fact]
    public void Todays_charge_later_today_can_be_edited_and_a_missed_one_asks_what_happened()
    {
        using var app = MyCharge();
        string screen;
        if (DateTime.Now.AddMinutes(40).Date == DateTime.Today) // a booking more than 30 minutes on is today's only until 23:20
        {
            MoveToday(DateTime.Now.AddMinutes(40), DateTime.Now.AddMinutes(100));
            screen = app.Run("pull", "wait 1");
            Assert.Contains("LaterToday", screen);
            Assert.Contains("Button [tap] \"Edit\"", screen);
            Assert.Contains("Button [tap] \"Directions\"", screen);
            foreach (var other in new[] { "Start charging", "Stop charging", "View receipt", "Submit feedback" }) Assert.DoesNotContain($"\"{other}\"", screen);
        }

        MoveToday(DateTime.Today, DateTime.Now.AddMinutes(-1)); // not started before its end: the server marks it expired
        screen = app.Run("pull", "wait 1");
        Assert.Contains("Missed", screen);
        Assert.Contains("I forgot about this session", screen);
        foreach (var other in new[] { "Edit", "Directions", "Start charging", "Stop charging", "View receipt" }) Assert.DoesNotContain($"\"{other}\"", screen);

        Assert.Contains("Label \"Please select a reason\"", app.Run("tap Submit feedback"));
        Assert.Contains("Please tell us more about what happened", app.Run("tap Something else", "tap Submit feedback"));
        Assert.Contains("Feedback submitted", app.Run("tap I forgot about this session", "tap Submit feedback"));
        Assert.Equal("I forgot about this session", (string)MauiSession.Dealer()["support"]!.AsArray().Last()!["description"]!);
    }

    [Fact]
    public void Charge_history_lists_past_sessions_and_a_receipt_has_the_servers_amounts()
    {
        using var app = MyCharge();
        var screen = app.Run("tap Charge history", "wait 1");
        Assert.Contains("Charge history", screen);
        Assert.Contains($"{Day(-5)} 18:00", screen);
        Assert.Contains($"{Day(-12)} 08:30", screen);

        screen = app.Run("tap Example Motors Sheffield");
        Assert.Contains("CDR-100245", screen);
        Assert.Contains("41.2 kWh", screen);
        Assert.Contains("Total £22.66", screen);
    }
}
