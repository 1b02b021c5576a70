// The MAUI app's first run, log-in, forgotten and changed password, sign-out, More, notifications and their settings, privacy, support, delete account and update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Maui.Tests;

public class AccountTests
{
    static readonly HttpClient Http = new() { BaseAddress = new Uri(MauiSession.Url) };

    static JsonNode Alex() => MauiSession.Dealer()["users"]!.AsArray().First(u => (string)u!["email"]! == "alex@example.com")!;

    static string Post(string path, params (string, string)[] form) =>
        Http.PostAsync(path, new FormUrlEncodedContent(form.Select(f => KeyValuePair.Create(f.Item1, f.Item2)))).Result.Content.ReadAsStringAsync().Result;

    /// <summary>The address of the last reset link e-mailed to the user, on the stand-in.</summary>
    static string ResetLink(string to) => (string)MauiSession.Dealer()["mail"]!.AsArray().Last(m => (string)m!["to"]! == to)!["link"]!;

    static string Ticket(string link) => link.Split("ticket=")[1];

    [Fact]
    public void First_run_shows_the_terms_and_privacy_popups_with_their_links_and_asks_for_the_box()
    {
        using var app = new MauiSession(acceptTerms: false);

        var screen = app.Run("tap Continue");
        Assert.Contains("Please accept the terms of use and privacy policy to continue", screen);
        Assert.DoesNotContain("Tab [tap]", screen);

        Assert.Contains("popup: TermsOfUsePage", app.Run("tap Terms of use"));
        Assert.Contains("[phone] email app.feedback@northwaymotors.example", app.Run("tap Email us"));
        Assert.Contains("popup: PrivacyPage", app.Run("tap Open here"));
        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.northgatemotors.example/cookies", app.Run("tap Open here"));
        Assert.Contains("[phone] email customer.services@northgatemotors.example", app.Run("tap Email about deletion"));
        Assert.Contains("[phone] email website.privacy@northgatemotors.example", app.Run("tap Email about privacy"));
        Assert.DoesNotContain("popup:", app.Run("tap Close"));
        Assert.Contains("[phone] email app.feedback@northwaymotors.example", app.Run("tap Questions? Email us"));

        Assert.Contains("Tab [tap] \"Log in\"", app.Run("tap I accept the terms", "tap Continue"));
    }

    [Fact]
    public void Log_in_shows_the_form_and_server_messages_then_my_car()
    {
        using var app = new MauiSession();

        var screen = app.Run("tap Log in", "tap Get started", "type PasswordEntry");
        Assert.Contains("Error \"Please enter a valid email address\"", screen);
        Assert.Contains("Error \"Please enter your password\"", screen);

        Assert.Contains("Incorrect email or password. If you don't remember your password, ", app.LogIn(password: "Wrong#2024"));
        Assert.Contains("Incorrect email or password.", app.LogIn("nobody@example.com"));

        screen = app.LogIn();
        Assert.Contains("MyCarPage \"My car\"", screen);
        Assert.Contains("Tab [tap] \"Rewards\"", screen);
    }

    [Fact]
    public void A_refresh_token_revoked_on_the_server_logs_the_user_out()
    {
        using var app = new MauiSession();
        Http.PatchAsync("/_stub/dealer", new StringContent("{\"auth0\":{\"tokenLifetime\":300}}")).Wait();
        Assert.Contains("MyCarPage", app.LogIn());

        // The customer resets the password from a browser: the server revokes the app's refresh token.
        Http.PostAsync("/mobile.dealer.example/mobile-gateway/user/forgot-password",
            new StringContent("{\"email\":\"alex@example.com\",\"confirm\":\"<forgot-password-confirm-key>\"}", Encoding.UTF8, "application/json")).Wait();
        Assert.Contains("Your password has been changed", Post("/account.example/lo/reset", ("ticket", Ticket(ResetLink("alex@example.com"))), ("password", "Garage#2025")));

        var screen = app.Run("tap ToolbarItem");
        Assert.Contains("LoginPage", screen);
        Assert.Contains("You have been logged out. Please log in again.", screen);
        Assert.DoesNotContain("Tab [tap] \"Rewards\"", screen);
    }

    [Fact]
    public void Forgotten_password_sends_the_reset_email_and_an_unknown_address_gets_the_same_answer()
    {
        using var app = new MauiSession();
        app.Run("tap Log in", "tap Get started");

        Assert.Contains("popup: ForgotPasswordPopup", app.Run("tap Forgotten your password?"));
        Assert.Contains("Error \"Please enter a valid email address\"", app.Run("type Entry alex@", "tap Reset password"));

        var screen = app.Run("type Entry alex@example.com", "tap Reset password");
        Assert.Contains("If there is an account registered to the address entered, you’ll receive an email to reset your password.", screen);
        Assert.Contains("Hello Alex, choose a new password here: https://account.example/lo/reset?ticket=", (string)MauiSession.Dealer()["mail"]![0]!["text"]!);

        screen = app.Run("tap OK", "tap Forgotten your password?", "type Entry nobody@example.com", "tap Reset password");
        Assert.Contains("If there is an account registered to the address entered", screen);
        Assert.Single(MauiSession.Dealer()["mail"]!.AsArray());
    }

    [Fact]
    public void More_opens_each_menu_item()
    {
        using var app = new MauiSession();
        app.LogIn();
        app.Run("tap Discover more");

        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevoautoparts.com/", app.Run("tap Visit Autoparts"));
        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevorental.com/", app.Run("tap Rent a vehicle"));
        Assert.Contains("[phone] browser " + MauiSession.Url + "/www.selnevo.com/insurance", app.Run("tap Vehicle and home insurance"));
        foreach (var (item, page) in new[] { ("App support", "SupportPage"), ("Vehicle assistance", "DranoroPage"), ("Change password", "ChangePasswordPage"),
            ("Notification settings", "NotificationsSettingsPage"), ("Privacy settings", "PrivacySettingsPage") })
        {
            Assert.Contains(page, app.Run("tap " + item));
            Assert.Contains("MorePage", app.Run("back"));
        }
        Assert.Contains("BranchesPage", app.Run("tap Branch locator"));

        var screen = app.Run("tap Discover more", "tap Customer services");
        Assert.Contains("popup: CustomerServicesPopup", screen);
        Assert.Contains("[phone] dial 0300 555 0100", app.Run("tap Call us on 0300 555 0100"));
        Assert.Contains("[phone] email customer.services@dealership.example", app.Run("tap Email"));
        Assert.DoesNotContain("popup:", app.Run("tap Cancel"));
    }

    [Fact]
    public void Sign_out_asks_then_clears_the_session_and_deletes_the_hub_device()
    {
        using var app = new MauiSession();
        app.LogIn();
        Assert.Single(Alex()["installations"]!.AsArray());

        Assert.Contains("alert: \"Sign out of SelneVo\"", app.Run("tap Discover more", "tap Sign out"));
        Assert.Contains("MorePage", app.Run("answer Cancel"));
        Assert.Single(Alex()["installations"]!.AsArray());

        var screen = app.Run("tap Sign out", "answer OK");
        Assert.Contains("LoginPage", screen);
        Assert.Contains("Tab [tap] \"Log in\" (selected)", screen);
        Assert.Empty(Alex()["installations"]!.AsArray());
        Assert.DoesNotContain("Sign out", app.Run("tap Discover more"));
    }

    [Fact]
    public void Change_password_emails_a_reset_link_logs_out_and_only_the_new_password_signs_in()
    {
        using var app = new MauiSession();
        app.LogIn();
        Assert.Contains("Entry \"alex@example.com\"", app.Run("tap Discover more", "tap Change password"));
        var screen = app.Run("tap Change password");
        Assert.Contains("LoginPage", screen);
        Assert.Contains("popup: AlertPopup \"Change password\"", screen);
        Assert.Contains("You’ll receive an email to reset your password.", screen);
        Assert.DoesNotContain("popup:", app.Run("tap OK"));

        var link = ResetLink("alex@example.com");
        Assert.Contains("Change your password", Http.GetStringAsync(link.Replace("https://", "/")).Result);
        Assert.Contains("Password is too weak", Post("/account.example/lo/reset", ("ticket", Ticket(link)), ("password", "garage"), ("confirm", "garage")));
        Assert.Contains("Passwords do not match", Post("/account.example/lo/reset", ("ticket", Ticket(link)), ("password", "Garage#2025"), ("confirm", "Garage#2026")));
        Assert.Contains("Your password has been changed", Post("/account.example/lo/reset", ("ticket", Ticket(link)), ("password", "Garage#2025"), ("confirm", "Garage#2025")));

        Assert.Contains("Incorrect email or password.", app.LogIn());
        Assert.Contains("MyCarPage", app.LogIn(password: "Garage#2025"));
    }

    [Fact]
    public void Delete_account_sends_the_request_with_the_reason_picked()
    {
        using var app = new MauiSession();
        app.LogIn();

        Assert.Contains("DeleteAccountPage", app.Run("tap Discover more", "tap Privacy settings", "tap Request account deletion"));
        Assert.Contains("Label #ErrorLabel \"Please select a reason\"", app.Run("tap Submit"));
        Assert.Empty(MauiSession.Dealer()["support"]!.AsArray());
        Assert.Contains("popup: CustomPickerPopup", app.Run("tap Issue"));
        app.Run("tap I don't use the app", "type Editor Moving abroad");
        var screen = app.Run("tap Submit");

        Assert.Contains("Your request to delete your account has been sent", screen);
        Assert.Contains("PrivacySettingsPage", screen);
        var sent = MauiSession.Dealer()["support"]!.AsArray().Single()!;
        Assert.Equal("Account deletion: I don't use the app", (string)sent["issueType"]!);
        Assert.Equal("Moving abroad", (string)sent["description"]!);
        Assert.Equal("accountDeletion", (string)sent["supportFormType"]!);
        Assert.Equal("alex@example.com", (string)sent["emailAddress"]!);
    }

    [Fact]
    public void Notifications_list_the_users_own_open_what_they_route_to_and_deletions_are_stored()
    {
        using var app = new MauiSession();
        Assert.Contains("ToolbarItem [tap] \"File: notification_bell_icon_unread.png\"", app.LogIn());

        var screen = app.Run("tap ToolbarItem");
        Assert.Contains("NotificationsPage", screen);
        var titles = Alex()["notifications"]!.AsArray().Select(n => (string)n!["customData"]!["title"]!).ToList();
        foreach (var title in titles) Assert.Contains($"Label \"{title}\"", screen);
        Assert.Equal(2, Regex.Matches(screen, "Label \"New\"").Count);

        screen = app.Run("tap Your MOT is due soon");
        Assert.Contains("MotHistoryPage", screen);
        Assert.Contains("Label \"LD19KFM\"", screen);
        Assert.True((bool)Alex()["notifications"]!.AsArray().First(n => (int)n!["id"]! == 101)!["hasBeenRead"]!);

        app.Run("back", "tap ToolbarItem");
        app.Run("tap Delete");
        Assert.DoesNotContain(Alex()["notifications"]!.AsArray(), n => (int)n!["id"]! == 101);
        Assert.Contains("popup: ConfirmationPopup", app.Run("tap Clear all"));
        screen = app.Run("tap Confirm");
        Assert.Contains("You have no notifications", screen);
        Assert.Empty(Alex()["notifications"]!.AsArray());
    }

    [Fact]
    public void A_tapped_push_notification_opens_the_page_its_action_routes_to()
    {
        using var app = new MauiSession();
        app.LogIn();

        var screen = app.Run("notify action=Servicing vehicleId=3f6c1a2e-8b4d-4e1f-9c2a-7d5b8e1f0a11 notificationId=102 title=Service");
        Assert.Contains("ServicingPage", screen);
        Assert.True((bool)Alex()["notifications"]!.AsArray().First(n => (int)n!["id"]! == 102)!["hasBeenRead"]!);
    }

    [Fact]
    public void Notification_settings_come_from_the_server_and_each_change_is_stored()
    {
        using var app = new MauiSession();
        app.LogIn();

        var screen = app.Run("tap Discover more", "tap Notification settings");
        Assert.Matches("Label \\[tap\\] \"Road tax\"\\s+Switch \\[tap\\] \"off\"", screen);
        Assert.Matches("Label \\[tap\\] \"Servicing\"\\s+Switch \\[tap\\] \"on\"\\s+CustomPicker #Picker \\[tap\\] \"60 days before\"", screen);

        app.Run("tap TaxSetting/Switch", "tap MileageSetting/Switch", "tap ServicingSetting/Picker", "tap 90 days before");
        var s = Alex()["notificationSettings"]!;
        Assert.True((bool)s["taxDue"]!);
        Assert.False((bool)s["updateMileage"]!);
        Assert.Equal(90, (int)s["servicingDueDaysToRemind"]!);

        screen = app.Run("back", "tap Notification settings");
        Assert.Matches("Label \\[tap\\] \"Road tax\"\\s+Switch \\[tap\\] \"on\"", screen);
        Assert.Matches("Label \\[tap\\] \"Mileage\"\\s+Switch \\[tap\\] \"off\"", screen);
        Assert.Contains("\"90 days before\"", screen);
    }

    [Fact]
    public void Privacy_settings_keep_the_analytics_choice_and_show_the_terms_and_privacy()
    {
        using var app = new MauiSession();
        app.LogIn();

        Assert.Contains("CheckBox \"checked\"", app.Run("tap Discover more", "tap Privacy settings"));
        Assert.Contains("CheckBox \"unchecked\"", app.Run("tap Share analytics"));
        Assert.False(Firebase.Analytics.FirebaseAnalytics.GetInstance(null).CollectionEnabled);
        Assert.Contains("CheckBox \"unchecked\"", app.Run("back", "tap Privacy settings"));
        Assert.Contains("popup: TermsOfUsePage", app.Run("tap View terms of use"));
        Assert.Contains("popup: PrivacyPage", app.Run("tap Close", "tap View privacy statement"));
        app.Run("tap Close", "tap Share analytics");
    }

    [Fact]
    public void Support_form_is_stored_by_the_server_and_a_missing_field_shows_its_message()
    {
        using var app = new MauiSession();
        app.LogIn();

        var screen = app.Run("tap Support", "tap Submit");
        Assert.Contains("Error \"Please enter your name\"", screen);
        Assert.Contains("Error \"Please enter your registration\"", screen);
        Assert.Contains("Label \"Please select an issue\"", screen);

        app.Run("type NameEntry Alex Morgan", "type RegistrationEntry LD19KFM", "tap App feedback", "type Editor Great app");
        screen = app.Run("tap Submit");
        Assert.Contains("Your support enquiry has been successfully submitted", screen);
        Assert.Contains("MyCarPage", screen);
        var sent = MauiSession.Dealer()["support"]!.AsArray().Single()!;
        Assert.Equal(("Alex Morgan", "alex@example.com", "LD19KFM", "App feedback", "Great app"),
            ((string)sent["customerName"]!, (string)sent["emailAddress"]!, (string)sent["vehicleRegistration"]!, (string)sent["issueType"]!, (string)sent["description"]!));

        Assert.Contains("SupportPage", app.Run("tap OK", "tap Discover more", "tap App support"));
    }

    [Fact]
    public void A_newer_version_in_remote_config_shows_the_update_page_which_opens_the_store()
    {
        using var app = new MauiSession();
        try
        {
            var screen = app.Run("set appversion 0.9.0", "tap Log in", "tap Get started", "type UsernameEntry alex@example.com", "type PasswordEntry Drive#2024");
            Assert.Contains("page: UpdateAppPage", screen);
            Assert.Contains("[phone] open market://details?id=com.selnevo.customer", app.Run("tap Update"));
        }
        finally { app.Run("set appversion 1.0.0"); }
    }

    [Fact]
    public void No_network_shows_the_connection_error_where_the_code_checks()
    {
        using var app = new MauiSession();
        try
        {
            app.LogIn();
            app.Run("tap Support", "type NameEntry Alex Morgan", "type RegistrationEntry LD19KFM", "tap App feedback", "type Editor Great app", "set connected false");
            Assert.Contains("popup: ConnectionErrorPopup", app.Run("tap Submit"));
            Assert.Empty(MauiSession.Dealer()["support"]!.AsArray());

            var screen = app.Run("tap Close", "tap Discover more", "tap Sign out", "answer OK", "type UsernameEntry alex@example.com", "type PasswordEntry Drive#2024");
            Assert.Contains("We’re unable to log you in right now. Please check your connection and try again.", screen);
        }
        finally { app.Run("set connected true"); }
    }
}
