// My car in the MAUI app — the dashboard's cards, MOT, mileage, servicing, reminders, finance, vehicle menu, products, valuations, search and scan, gifts and rewards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using SkiaSharp;
using Xunit;
using ZXing;

namespace Maui.Tests;

public class MyCarTests
{
    const string Focus = "3f6c1a2e-8b4d-4e1f-9c2a-7d5b8e1f0a11", Ev = "9a2b7c4d-1e3f-4a5b-8c6d-0e1f2a3b4c22";
    static readonly HttpClient Http = new();

    static JsonObject Car(string vehicleId) => MauiSession.Dealer()["users"]![0]!["purchases"]!.AsArray().Select(p => p!.AsObject()).First(p => (string)p["vehicleId"]! == vehicleId);

    static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

    static MauiSession LoggedIn(string user = "alex@example.com", string password = "Drive#2024")
    {
        var app = new MauiSession();
        app.LogIn(user, password);
        return app;
    }

    [Fact]
    public void Dashboard_shows_each_cars_cards_from_the_server_and_switches_cars()
    {
        using var app = LoggedIn();

        var screen = app.Run("show");
        Assert.Contains($"MOT: due {Day(45)}", screen);
        Assert.Contains("Mileage: 29,870 miles", screen);
        Assert.Contains($"Road tax: {Day(75)}", screen);
        Assert.Contains($"Next payment {DateTime.Today.AddMonths(-26).AddMonths(27):dd/MM/yyyy}", screen);
        Assert.Contains("Finance: 22 months left", screen);
        Assert.Contains("My products (4)", screen);

        screen = app.Run("select carouselCollectionView 1", "wait 3");
        Assert.Contains("Mileage: 6,480 miles", screen);
        Assert.Contains("Road tax: not set", screen);
        Assert.Contains("Finance: 28 months left", screen);

        screen = app.Run("tap Cancel", "select carouselCollectionView 2");
        Assert.Contains("Your car is on order", screen);
        Assert.DoesNotContain("Mileage:", screen);
    }

    [Fact]
    public void Pull_to_refresh_shows_what_changed_on_the_server()
    {
        using var app = LoggedIn();
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = "YOUR_AUTH0_CLIENT_ID", ["username"] = "alex@example.com", ["password"] = "Drive#2024",
        });
        var token = (string)JsonNode.Parse(Http.PostAsync(MauiSession.Url + "/account.example/oauth/token", form).Result.Content.ReadAsStringAsync().Result)!["access_token"]!;
        var request = new HttpRequestMessage(HttpMethod.Post, MauiSession.Url + "/mobile.dealer.example/mobile-gateway/vehicles/mileage")
        {
            Content = new StringContent($"{{\"vehicleId\":\"{Focus}\",\"mileage\":30100}}", System.Text.Encoding.UTF8, "application/json"),
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        Assert.True(Http.Send(request).IsSuccessStatusCode);

        Assert.Contains("Mileage: 29,870 miles", app.Run("show"));
        Assert.Contains("Mileage: 30,100 miles", app.Run("pull"));
    }

    [Fact]
    public void A_user_with_no_cars_sees_the_empty_state()
    {
        using var app = LoggedIn("sam@example.com", "Wheels#2024");

        var screen = app.Run("show");
        Assert.Contains("Hi Sam", screen);
        Assert.Contains("You don't have any cars with us yet", screen);
        Assert.DoesNotContain("carouselCollectionView", screen);
    }

    [Fact]
    public void The_promo_card_opens_its_link_and_the_review_prompt_asks_once_enough_has_been_done()
    {
        using var app = LoggedIn();

        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevo.com/servicing/winter-check", app.Run("tap Free winter health check"));
        for (var i = 0; i < 3; i++) app.Run("tap See your rewards", "tap My car");

        var screen = app.Restart() + app.Run("wait 1");
        Assert.Contains("Are you enjoying the app?", screen);
        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevo.com/selnevo-app/feedback", app.Run("tap No"));
    }

    [Fact]
    public void Mot_card_opens_the_cars_mot_tests_and_a_car_without_mot_data_opens_the_error_popup()
    {
        using var app = LoggedIn();

        var screen = app.Run("tap MOT: due");
        Assert.Contains("MotHistoryPage", screen);
        Assert.Contains($"Label \"{Day(-320)}\"", screen);
        Assert.Contains("Label \"FAILED\"", screen);
        Assert.Contains("27,398 miles", screen);
        Assert.Contains("2 major faults", screen);

        app.Run("tap Book MOT", "type MileageEntry 30000");
        Assert.Contains("(page data {\"vehicleRegistration\":\"LD19KFM\",\"vehicleMileage\":30000,\"purchaseBranch\":\"LDS\"})", app.Run("tap Submit"));

        screen = app.Run("back", "back", "select carouselCollectionView 1", "wait 3", "tap Cancel", "tap MOT: No data found for EV24 NRO");
        Assert.Contains("== popup: MotErrorPopup ==", screen);
    }

    [Fact]
    public void Mileage_is_sent_to_the_server_and_the_dashboard_shows_it_and_the_form_refuses_a_lower_or_not_numeric_one()
    {
        using var app = LoggedIn();

        app.Run("tap Update mileage", "type MileageEntry abc");
        Assert.Contains("Please enter your mileage as a number", app.Run("tap Submit"));
        app.Run("type MileageEntry 20000");
        Assert.Contains("Please enter a mileage no lower than your previous mileage", app.Run("tap Submit"));
        app.Run("type MileageEntry 31000");

        Assert.Contains("Mileage: 31,000 miles", app.Run("tap Submit"));
        Assert.Equal(31000, (double)Car(Focus)["reportedMileage"]!);
    }

    [Fact]
    public void Servicing_shows_the_history_stores_an_added_service_and_books_on_the_web_with_the_cars_data()
    {
        using var app = LoggedIn();

        var screen = app.Run("tap Servicing: due");
        Assert.Contains($"Serviced {DateTime.Today.AddMonths(-11):dd/MM/yyyy}", screen);
        Assert.Contains($"Serviced {DateTime.Today.AddMonths(-23):dd/MM/yyyy}", screen);

        app.Run("tap Add a service", $"type DatePicker {DateTime.Today.AddDays(-3):yyyy-MM-dd}", "type Mileage 30500");
        screen = app.Run("tap Submit");
        Assert.Contains($"Serviced {Day(-3)}", screen);
        Assert.Contains("Service added to history", screen);
        Assert.Contains(Car(Focus)["servicing"]!["userServiceEntries"]!.AsArray(), e => (double?)e!["mileage"] == 30500);

        app.Run("tap Book a service", "type MileageEntry 100");
        Assert.Contains("Please enter a mileage no lower than your previous mileage", app.Run("tap Submit"));
        app.Run("type MileageEntry 30600");
        screen = app.Run("tap Submit");
        Assert.Contains("HybridWebView \"" + MauiSession.Url + "/www.selnevo.com/servicing/book/products-required\"", screen);
        Assert.Contains("{\"vehicleRegistration\":\"LD19KFM\",\"vehicleMileage\":30600,\"purchaseBranch\":\"LDS\"}", screen);
    }

    [Fact]
    public void Reminders_are_added_edited_and_deleted_on_the_server_and_the_prompt_takes_no_past_date()
    {
        using var app = LoggedIn();
        var tax = DateTime.Today.AddMonths(3);
        var renewal = DateTime.Today.AddMonths(5);

        app.Run("tap Road tax", "tap Add road tax date");
        Assert.Contains(tax.ToString("dd/MM/yyyy"), app.Run($"answer {tax:yyyy-MM-dd}"));
        Assert.Equal(tax, (DateTime)Car(Focus)["insurance"]!["taxDue"]!);

        Assert.Contains("== popup: EditReminderDatePopup ==", app.Run("tap Edit insurance date"));
        app.Run("tap Edit date");
        Assert.Contains(renewal.ToString("dd/MM/yyyy"), app.Run($"answer {renewal:yyyy-MM-dd}"));
        Assert.Equal(renewal, (DateTime)Car(Focus)["insurance"]!["insuranceRenewal"]!);

        app.Run("wait 3", "tap Edit road tax date", "tap Delete reminder"); // the last snackbar's three seconds first: the app's own CloseAnyOpenSnackBar would close the next one
        Assert.Contains("Road tax reminder deleted", app.Run("tap Delete reminder"));
        Assert.Null(Car(Focus)["insurance"]!["taxDue"]);

        app.Run("tap Add insurance date");
        var screen = app.Run($"answer {DateTime.Today.AddDays(-1):yyyy-MM-dd}");
        Assert.Contains(renewal.ToString("dd/MM/yyyy"), screen);
        Assert.Equal(renewal, (DateTime)Car(Focus)["insurance"]!["insuranceRenewal"]!);
    }

    [Fact]
    public void Finance_shows_the_agreement_and_the_next_payment_and_settling_it_is_stored()
    {
        using var app = LoggedIn();

        var screen = app.Run("tap My finance");
        Assert.Contains("Example Motor Finance", screen);
        Assert.Contains("Total amount: 21987.76", screen);
        Assert.Contains("22 months left", screen);
        Assert.Contains("Your next payment is an estimate", app.Run("tap About the next payment"));

        app.Run("tap Close", "tap I have settled my finance", $"type DatePicker {DateTime.Today.AddDays(2):yyyy-MM-dd}");
        Assert.Contains("The date is in the future, please select another.", app.Run("tap Submit"));
        app.Run($"type DatePicker {DateTime.Today.AddDays(-5):yyyy-MM-dd}");

        Assert.Contains("Finance: settled", app.Run("tap Submit"));
        Assert.True((bool)Car(Focus)["finance"]!["financeComplete"]!);
        Assert.Equal(DateTime.Today.AddDays(-5), (DateTime)Car(Focus)["finance"]!["dateFinanceComplete"]!);
    }

    [Fact]
    public void Editing_the_registration_is_stored_and_the_server_refuses_an_invalid_or_used_one()
    {
        using var app = LoggedIn();

        app.Run("tap carouselCollectionView[0]/Options", "tap Edit vehicle registration");
        Assert.Contains("Please enter your registration", app.Run("tap Submit"));
        app.Run("type InnerEntry A", "tap Submit");
        Assert.Contains("Sorry, we could not update your registration", app.Run("tap Confirm"));
        app.Run("tap OK", "type InnerEntry EV24NRO", "tap Submit");
        Assert.Contains("Sorry, we could not update your registration", app.Run("tap Confirm"));

        app.Run("tap OK", "type InnerEntry AL3X 1");
        Assert.Contains("Label \"AL 3X1\"", app.Run("tap Submit"));
        var screen = app.Run("tap Confirm");
        Assert.Contains("Registration updated", screen);
        Assert.Contains("Label \"AL3X1\"", screen);
        Assert.Equal("AL3X1", (string)Car(Focus)["privateRegistration"]!);
    }

    [Fact]
    public void Archiving_a_car_asks_for_its_registration_and_the_car_leaves_the_dashboard()
    {
        using var app = LoggedIn();

        app.Run("select carouselCollectionView 1", "wait 3", "tap Cancel", "tap carouselCollectionView[1]/Options", "tap Archive vehicle", "type Entry XX");
        Assert.Contains("The registration does not match", app.Run("tap Archive vehicle"));
        app.Run("type Entry EV24NRO");
        Assert.Contains("== popup: ConfirmArchiveVehiclePopup ==", app.Run("tap Archive vehicle"));

        var screen = app.Run("tap Archive vehicle");
        Assert.Contains("MyCarPage", screen);
        Assert.DoesNotContain("EV24NRO", screen);
        Assert.Contains("Mileage: 29,870 miles", screen);
        Assert.True((bool)Car(Ev)["archived"]!);
    }

    [Fact]
    public void The_sales_agreement_is_fetched_saved_and_opened_in_the_phones_pdf_viewer()
    {
        using var app = LoggedIn();

        var screen = app.Run("tap carouselCollectionView[0]/Options", "tap Sales agreement", "tap Open");
        Assert.Contains("[phone] open file ", screen);
        Assert.Contains("Example Motors Service Agreement (500101).pdf (Open Sales Agreement PDF): Example Motors - Sales Agreement / Order number: 500101", screen);
        Assert.Contains("Finance: PCP over 48 months at GBP 229.87 a month", screen);
    }

    [Fact]
    public void Each_product_page_opens_with_its_commands()
    {
        using var app = LoggedIn();

        var screen = app.Run("tap My products");
        Assert.Contains("Available (3)", screen);
        Assert.Contains("Aftercare Warranty", app.Run("tap Active"));
        Assert.Contains("[phone] dial 0300 555 0145", app.Run("tap Aftercare Warranty", "tap Call to book an appointment"));
        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevo.com/aftercare-car-warranty", app.Run("tap View terms"));
        Assert.Contains($"Purchased {DateTime.Today.AddMonths(-26):dd/MM/yyyy}", app.Run("back", "tap Service Plan"));
        Assert.Contains("== popup: UpdateMileagePopup ==", app.Run("tap Book a service"));
        Assert.Contains("Vehicle shortfall insurance", app.Run("tap Cancel", "back", "tap Vehicle Shortfall Insurance"));
        Assert.Contains("MyTrackerView", app.Run("back", "tap Tracker"));

        screen = app.Run("back", "tap Available (3)");
        Assert.Contains("Autocare Warranty", screen);
        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevo.com/servicing/autocare", app.Run("tap Autocare Warranty", "tap View terms"));
        Assert.Contains("[phone] dial 0300 555 0123", app.Run("back", "tap Dranoro Support", "tap Call the hotline"));
        Assert.Contains("MyProtectPlanPage", app.Run("back", "tap Protect Car Care"));
    }

    [Fact]
    public void Valuation_is_worked_out_by_the_server_for_the_car_and_mileage_and_cached()
    {
        using var app = LoggedIn();

        app.Run("tap Value my car", "type Entry abc");
        Assert.Contains("Please enter your mileage as a number", app.Run("tap Get your valuation"));
        app.Run("type Entry 30500");

        var screen = app.Run("tap Get your valuation");
        Assert.Contains("Valuation: 12025", screen);
        Assert.Contains("based on a mileage of 30500", screen);
        Assert.Contains("APP250 code applied", screen);
        Assert.Equal(30500, (double)Car(Focus)["reportedMileage"]!);

        Assert.Contains("Valuation: 12025", app.Run("back", "tap Value my car"));
    }

    [Fact]
    public void Scanning_sends_the_photo_to_the_server_which_reads_the_registration_and_the_page_loads_the_car()
    {
        using var app = LoggedIn();
        var plate = Image("YK21HBD");
        var blank = Image(null);

        Assert.Contains("SearchWebView #SearchWebView \"" + MauiSession.Url + "/www.selnevo.com/?", app.Run("tap Search"));
        app.Run("tap Scan", "tap Start scan", "set camera " + blank);
        Assert.Contains("We couldn't find a car for sale with that registration", app.Run("tap Take photo"));

        app.Run("tap OK", "tap Start scan", "set camera " + plate);
        Assert.Contains("SearchWebView #SearchWebView \"" + MauiSession.Url + "/www.selnevo.com/used-cars/YK21HBD\"", app.Run("tap Take photo"));
    }

    [Fact]
    public void The_chosen_gift_is_stored_and_rewards_show_the_rewards_page()
    {
        using var app = LoggedIn();

        app.Run("select carouselCollectionView 2", "tap Choose your free gift");
        Assert.Contains("Please choose a free gift", app.Run("tap Submit"));
        app.Run("tap Set of all-weather mats");
        Assert.Contains("Your Set of all-weather mats will be available", app.Run("tap Submit"));
        Assert.Contains("Your gift: Set of all-weather mats", app.Run("tap OK"));
        Assert.Equal(2, (int)MauiSession.Dealer()["users"]![0]!["giftOrders"]![0]!["giftSelectionItemId"]!);

        var screen = app.Run("tap Rewards");
        Assert.Contains("HybridWebView #webView \"" + MauiSession.Url + "/www.selnevo.com/customer-rewards/\"", app.Run("pull"));
        Assert.Contains("\"https://www.selnevo.com/customer-rewards/offers\"", app.Run("browse https://www.selnevo.com/customer-rewards/offers"));
    }

    // A photo (800x800 PNG) with the registration as a QR code in its middle, or a blank one.
    static string Image(string? registration)
    {
        var path = Path.Combine(Path.GetTempPath(), $"scan-{registration ?? "blank"}-{Guid.NewGuid():N}.png");
        using var bmp = new SKBitmap(800, 800);
        using (var canvas = new SKCanvas(bmp))
        {
            canvas.Clear(SKColors.White);
            if (registration != null)
            {
                var px = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = { Width = 300, Height = 300, Margin = 2 } }.Write(registration);
                using var qr = new SKBitmap(new SKImageInfo(px.Width, px.Height, SKColorType.Bgra8888));
                System.Runtime.InteropServices.Marshal.Copy(px.Pixels, 0, qr.GetPixels(), px.Pixels.Length);
                canvas.DrawImage(SKImage.FromBitmap(qr), 250, 250);
            }
        }
        using var file = File.Create(path);
        bmp.Encode(file, SKEncodedImageFormat.Png, 100);
        return path;
    }
}
