// Insurance plan calculators, web and PDF views, no network, and the start-up version check, run from the start of the Forms app with the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

public class PlansWebTests : IClassFixture<PlansWebTests.LoggedIn>
{
    /// <summary>One session logged in as somchai, back on the landing page; each test ends there.</summary>
    public sealed class LoggedIn : IDisposable
    {
        public readonly FormsSession App = new FormsSession();
        public LoggedIn() => Club.LogIn(App);
        public void Dispose() => App.Dispose();
    }

    readonly FormsSession app;
    public PlansWebTests(LoggedIn session) => app = session.App;

    internal static readonly JsonNode Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
    internal static JsonNode Plan(int type) => Data["products"].AsArray().First(p => (int)p["ProductType"] == type);
    static string Baht(decimal d) => d.ToString("#,##0") + " บาท";
    internal const string Plans = "tap แบบประกันที่เหมาะกับคุณ";

    [Fact]
    public void Each_calculator_prices_the_cover_asked_for_at_the_servers_rates()
    {
        app.Run(Plans);
        Assert.Matches("#CheckSexMale \\[tap\\]\\s+Image \"CircleSelectIcon.png\"", app.Run("tap โรคร้ายแรง")); // somchai is "ชาย"
        Assert.Contains($"\"เบี้ยประกันปีละ {(decimal)Plan(9)["RATE"] * 300000:#,##0} บาท\"",
            app.Run("type entryAge 30", "tap CheckSexMale", "pick sick 2", "tap btnSearch"));
        // somchai's health policy pays a room of 2,500 a day; the medical plan is priced on the room rate chosen, loaded 2% a year of age over 30.
        var medical = app.Run("back", "back", "tap ค่ารักษาพยาบาล", "pick roomprice 2", "type entryAge 40", "tap CheckSexMale", "tap btnSearch");
        Assert.Contains("#lb5 \"2,500 บาท\"", medical);
        Assert.Contains($"\"เบี้ยประกันปีละ {(decimal)Plan(8)["RATE"] * 4000 * 1.2m:#,##0} บาท\"", medical);
        Assert.Contains($"\"เบี้ยประกันปีละ {(decimal)Plan(19)["RATE"] * 20000 * 12:#,##0} บาท\"",
            app.Run("back", "back", "tap วางแผนเกษียณ", "tap CheckSexMale", "type entryAge 30", "type MoneyRetire 20000", "tap btnSearch"));
        Assert.Contains($"\"เบี้ยประกันปีละ {(decimal)Plan(14)["SUMM"] * (decimal)Plan(14)["RATE"] * 3 * 1.5m:#,##0} บาท\"",
            app.Run("back", "back", "tap อุบัติเหตุ", "pick vocationGroup 1", "pick vocation 1", "tap CheckNo", "type entryAge 30", "tap btnSearch"));
        // Another group clears the occupation picked: an office job (class 1) is priced as such.
        Assert.Contains($"\"เบี้ยประกันปีละ {(decimal)Plan(14)["SUMM"] * (decimal)Plan(14)["RATE"] * 1.5m:#,##0} บาท\"",
            app.Run("back", "pick vocationGroup 0", "pick vocation 1", "tap btnSearch"));
        Assert.Contains($"\"เบี้ยประกันปีละ {(decimal)Plan(5)["SUMM"] * (decimal)Plan(5)["RATE"] / 13:#,##0} บาท\"",
            app.Run("back", "back", "tap การศึกษา", "type entryChild_Age 5", "type entryAge 30", "tap CheckSexMale", "tap btnSearch"));
        app.Run("back", "back", "back");
    }

    [Fact]
    public void Family_saving_and_tax_plans_start_from_the_customers_income_and_policies()
    {
        app.Run(Plans);
        var family = app.Run("tap หลักประกันให้ครอบครัว", "type entryInCome 30000", "type entryAge 30", "tap CheckSexMale", "tap btnSearch");
        Assert.Contains("#lb2 \"36,000 บาท\"", family);
        Assert.Contains("#lb6 \"500,000 บาท\"", family); // somchai's HL20 policy
        Assert.Contains($"#lb7 \"{Baht(Math.Round(36000 / (decimal)Plan(1)["RATE"] / 1000) * 1000)}\"", family);
        Assert.Contains("#lb8 \"1,800,000 บาท\"", family);

        var saving = app.Run("back", "back", "tap ออมทรัพย์", "type entryInCome 30000", "type entryAge 30", "tap CheckSexFemale", "pick time 1", "tap btnSearch");
        Assert.Contains("#lb2 \"36,000 บาท\"", saving);
        Assert.Contains("#lb2 \"50,000 บาท\"", app.Run("tap editprice", "type entrySaveMoney 50000", "tap btnSearch"));
        Assert.Contains("10% ของเงินรายได้ต่อปีของคุณ", app.Run("tap i"));

        // Life 24,500 + unit-linked 60,000, capped with health 18,900 at 100,000.
        var tax = app.Run("tap outside", "back", "back", "tap วางแผนภาษี");
        Assert.Contains("#lb1 \"100,000 /\"", tax);
        Assert.Contains("\"81,100 บาท\"", tax);
        Assert.Contains("== popup: VatPopup ==", app.Run("tap i"));
        Assert.Contains("(card 1 of 2)", app.Run("tap outside", "tap seeProduct"));
        Assert.Contains("payBook?id=" + (string)PoliciesTests.Somchai["NAME_ID"], app.Run("back", "tap btnSearch"));
        app.Run("back", "back", "back");
    }

    [Fact]
    public void A_missing_input_or_an_age_out_of_range_shows_the_apps_message()
    {
        app.Run(Plans);
        Assert.Contains("กรุณากรอกข้อมูลให้ครบ", app.Run("tap วางแผนเกษียณ", "tap btnSearch"));
        Assert.Contains("อายุผู้เอาประกันต้องอยู่ระหว่าง 1 - 70 ปี", app.Run("answer ตกลง", "back", "tap โรคร้ายแรง", "type entryAge 80", "tap CheckSexMale", "pick sick 0", "tap btnSearch"));
        Assert.Contains("อายุบุตรต้องอยู่ระหว่าง 0 - 17 ปี", app.Run("answer OK", "back", "back", "tap การศึกษา", "type entryChild_Age 20", "type entryAge 30", "tap CheckSexMale", "tap btnSearch"));
        app.Run("answer OK", "back", "back", "back");
    }

    [Fact]
    public void Web_pages_pdfs_and_pictures_print_their_address_and_follow_links()
    {
        Assert.Contains("/smartpro.example/SmartRequestOnline/JalvoTor/Ereceipt/weblanding\"", app.Run("tap สมัครรับ e-Receipt/ e-Document"));
        Assert.Contains("#WebTestHtml \"https://hpl.example/weblanding/healthcheck/result\"",
            app.Run("back", "select MyCarouselView 4", "tap banner_checkup.jpg", "browse https://hpl.example/weblanding/healthcheck/result"));
        var web = app.Run("back", "open https://www.example.com/promo");
        Assert.Contains("== page: ShowWebView", web);
        Assert.Contains("https://www.example.com/promo", web);
        Assert.Contains("CachedImage \"https://hpl.example/images/p2005_branches.jpg\"", app.Run("back", "open https://links.example/privilege/2005", "tap ดูข้อมูลเพิ่มเติม"));
        Assert.Contains("== page: LandingPage ", app.Run("back", "tap MenuHome"));
    }

    [Fact]
    public void With_no_network_a_tile_shows_the_offline_popup_until_the_connection_is_back()
    {
        Assert.Contains("== popup: PopUpInternetPage ==", app.Run("set connected false", Plans));
        var back = app.Run("set connected true", "tap ImageClose");
        Assert.DoesNotContain("PopUpInternetPage", back);
        Assert.Contains("== page: InsuranceMain ", app.Run(Plans));
        app.Run("back");
    }
}

/// <summary>The jobs that need a session of their own: a visitor, and the server's answers changed at its operator's console.</summary>
public class PlansWebStartTests
{
    const string Plans = PlansWebTests.Plans;
    static void Patch(string json) => new HttpClient().PatchAsync(FormsSession.Url + "/_stub/app", new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

    [Fact]
    public void The_plans_page_asks_a_visitor_to_log_in_and_an_empty_log_in_shows_the_apps_message()
    {
        using var visitor = new FormsSession();
        var main = visitor.Run(Plans);
        Assert.Contains("== page: InsuranceMain ", main);
        Assert.Contains("== popup: InsuranceRegisterPopup ==", main);

        Assert.Contains("กรุณากรอก Username และ Password ของท่าน", visitor.Run("tap btnClick", "tap CheckRole", "tap GdLogInClick"));
        var after = visitor.Run("answer OK", "type EnUser somchai", "type EnPass Happy@2024", "tap GdLogInClick", "tap x1", "tap x2", "tap x3", "tap x4", "tap x5", "tap x6", "tap ปิด",
            "tap consentList[0]/ยินยอม", "tap consentList[1]/ยินยอม", "tap submitBtn");
        Assert.Contains("== page: InsuranceMain ", after);
        Assert.DoesNotContain("InsuranceRegisterPopup", after);
    }

    [Fact]
    public void A_newer_version_on_the_server_prompts_an_update_at_resume_and_maintenance_shows_nothing()
    {
        using var phone = new FormsSession();
        Assert.DoesNotContain("New Version", phone.Run("resume"));
        Patch("{\"LatestVersion\":\"9.0.0\"}");
        Assert.Contains("== alert: \"New Version\" ==", phone.Run("resume"));
        Assert.Contains("[phone] browser (External): " + (string)PlansWebTests.Data["app"]["StoreUrl"]["Android"], phone.Run("answer OK"));
        // ApplicationVersion_SystemMaintenance is never called: the app shows no maintenance popup.
        Patch("{\"LatestVersion\":\"1.0.0\",\"Maintenance\":{\"systemMaintenance\":true,\"message_th\":\"ปิดปรับปรุงระบบ\",\"message_en\":\"Under maintenance\"}}");
        var screen = phone.Run("resume");
        Assert.DoesNotContain("PopupSystemMaintenance", screen);
        Assert.Contains("== page: LandingPage ", screen);
    }
}
