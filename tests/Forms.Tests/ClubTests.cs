// HAPPY LIFE CLUB on the Forms app: the hub, privileges, coupons and redeeming, tiers and cards, favourites, events and activities, e-magazine, member barcode and insured card.
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Club;

/// <summary>One app logged in as somchai, for the jobs that only read.</summary>
public sealed class ClubSession : IDisposable
{
    public readonly FormsSession App = new FormsSession();
    public ClubSession() => Club.LogIn(App);
    public void Dispose() => App.Dispose();
}

static class Club
{
    public const string Links = "open https://links.example/", Priv = "/hpl.example/HappyLifeClub/api/privilege/";

    public static JsonNode Post(string path, object body)
    {
        var answer = JsonNode.Parse(new HttpClient().PostAsJsonAsync(FormsSession.Url + path, body).Result.Content.ReadAsStringAsync().Result);
        return answer["output"] is JsonValue v ? JsonNode.Parse((string)v) : answer;
    }

    /// <summary>Logs somchai in from the privileges tab, then goes home once, past the terms and the event popup that the landing page shows him there.</summary>
    public static void LogIn(FormsSession app)
    {
        app.LogIn("MenuTab3");
        var screen = app.Run("tap MenuHome");
        foreach (var (shows, tap) in new[] { ("popup: PopupEvent", "ImageClose"), ("page: TermsLaunchPage", "ยินยอม"), ("popup: PopupEvent", "ImageClose") })
            if (screen.Contains(shows)) screen = app.Run("tap " + tap);
    }

    public static JsonArray Coupons() => Post(Priv + "mycoupon", new { CustomerId = "1000012345" })["Data"]["Data"]["MyCoupon"].AsArray();
}

public class ClubTests : IClassFixture<ClubSession>
{
    readonly FormsSession app;

    public ClubTests(ClubSession s) => app = s.App;

    [Fact]
    public void Privileges_list_the_servers_privileges_with_their_details_all_of_them_and_the_coupons()
    {
        var main = app.Run(Links + "privilege/privilege");
        var detail = app.Run("tap p2002.jpg");
        var condition = app.Run("tap เงื่อนไขการรับสิทธิ์");
        var all = app.Run(Links + "privilege/privilege", "tap See All >");
        var coupons = app.Run(Links + "privilege/privilege", "tap See All >[3]");

        foreach (var id in new[] { "2001", "2002", "2003", "2004", "2005" }) Assert.Contains($"#{id} ", main);
        Assert.DoesNotContain("#2006 ", main);
        Assert.Contains("== page: PrivilegeDetailV3", detail);
        Assert.Contains("(แพ็กเกจตรวจสุขภาพลด 30%)", detail);
        Assert.Contains("\"กดรับสิทธิ์ (คงเหลือ 1 สิทธิ์)\"", detail);
        Assert.Contains("(ใช้ได้ถึง 30/06/2570 สำหรับสมาชิกระดับ 2 ขึ้นไป)", condition);
        Assert.Contains("== page: PrivilegeViewAll", all);
        Assert.Equal(6, all.Split("CachedImage \"https://hpl.example/images/p").Length - 1);
        Assert.Contains("== page: PrivilegeViewCouponAll", coupons);
        foreach (var c in Coupons()) Assert.Contains((string)c["CodeExpiredDateStringDisplay"], coupons);
        Assert.Contains("ใช้สิทธิ์แล้ว", coupons);
        Assert.Contains("รหัสหมดอายุ", coupons);
    }

    [Fact]
    public void A_privilege_opens_from_its_app_link_and_from_the_landing_pages_banner()
    {
        var link = app.Run(Links + "privilege/2003");
        app.Run(Links, "select MyCarouselView 1");
        var banner = app.Run("tap banner_cafe.jpg");

        Assert.Contains("(ลด 1,000 บาทต่อคืน)", link);
        Assert.Contains("(รับส่วนลด 20% เมื่อแสดงบัตรสมาชิก)", banner);
    }

    [Fact]
    public void A_privilege_above_the_tier_used_up_or_out_of_codes_cannot_be_taken_and_a_coupon_shows_its_code_as_barcodes()
    {
        Assert.Contains("\"สิทธิพิเศษไม่ตรงตามเงื่อนไขที่กำหนด\"", app.Run(Links + "privilege/privilege", "tap See All >", "tap p2006.jpg"));
        Assert.Contains("== page: PrivilegeViewAll", app.Run("answer OK"));
        Assert.Contains("\"คุณใช้สิทธิ์ครบแล้ว\"", app.Run(Links + "privilege/2001"));
        Assert.Contains("\"สิทธิ์เต็ม\"", app.Run(Links + "privilege/2005"));
        var popup = app.Run(Links + "privilege/privilege", "tap See All >[3]", "tap p2001.jpg");
        Assert.Contains("== popup: PopupRedeemPrivilegeV2", popup);
        Assert.Contains("QR_CODE image\" (reads: HLC-COFFEE-7731)", popup);
        Assert.Contains("CODE_128 image\" (reads: HLC-COFFEE-7731)", popup);
        Assert.Contains("https://survey.example/touchpoint?key=redempt&customer=1000012345", app.Run("tap btClose"));
    }

    [Fact]
    public void The_tier_card_and_the_member_barcode_and_insured_card_read_as_the_customers_code()
    {
        var code = (string)Post("/mba.example/HappylifeFSAPI/lornevia/GetBarcodeDetail/", new { USER_ID = "1000012345" })["BARCODE"];

        var tier = app.Run(Links + "privilege/privilege", "tap MenuTier");
        var barcode = app.Run("tap MenuHome", "tap HAPPY LIFE CLUB", "tap สแกนบาร์โค้ด");
        var insured = app.Run(Links, "tap MenuTab2");

        Assert.Contains("== page: PrivilegeCardTier", tier);
        Assert.Contains($"#ZingBr \"CODE_128 image\" (reads: {code})", tier);
        Assert.Contains("== page: BarcodePage", barcode);
        Assert.Contains($"(barcode: {code})", barcode);
        Assert.Contains("== page: insured", insured);
        Assert.Contains($"(barcode: {code})", insured);
    }

    [Fact]
    public void Events_and_activities_show_the_servers_events_and_winners()
    {
        var events = app.Run(Links + "activity");
        var detail = app.Run("tap สัมมนาวางแผนเกษียณ");
        var again = app.Run("back");
        app.Run(Links);
        var banner = app.Run("tap banner_run.jpg");
        var passed = app.Run(Links + "reward", "tap กิจกรรมที่ผ่านมา");
        var winners = app.Run("tap ดูรายชื่อ[1]", "tap ArrowBlue[1]");

        Assert.Contains("== page: HappyEvent", events);
        Assert.Contains("วิ่งการกุศล Happy Run 2027", events);
        Assert.Contains("(เรียนรู้การวางแผนการเงินเพื่อวัยเกษียณ)", detail);
        Assert.Single(Regex.Matches(again, "\"สัมมนาวางแผนเกษียณ\""));
        Assert.Contains("(ร่วมวิ่ง 5 กม. เพื่อการกุศล ลงทะเบียนฟรีสำหรับสมาชิก)", banner);
        Assert.Contains("กิจกรรมตอบคำถามชิงรางวัล 2568", passed);
        Assert.Contains("ประกาศรายชื่อผู้โชคดี Happy Run 2568", passed);
        Assert.Contains("คุณมานะ ส***", winners);
    }

    [Fact]
    public void The_e_magazine_opens_the_servers_latest_issue_as_a_pdf()
    {
        var magazine = app.Run(Links + "emagazine");
        var pdf = app.Run("tap Imagedownload");
        var url = pdf.Split('"').First(s => s.EndsWith(".pdf"));

        Assert.Contains("#TestCh \"Happy Life Magazine ฉบับธันวาคม 2569\"", magazine);
        Assert.Contains("== page: WebShowPDF", pdf);
        Assert.StartsWith("%PDF", new HttpClient().GetStringAsync(url).Result);
    }
}

/// <summary>The jobs that change the server's data or start logged out, each in a session of its own.</summary>
public class ClubChangeTests
{
    [Fact]
    public void The_hub_shows_its_menu_and_after_log_in_the_members_card_from_the_server()
    {
        using var app = new FormsSession();
        var offline = app.Run("set connected false", "tap HAPPY LIFE CLUB");
        var before = app.Run("set connected true", "tap ImageClose", "back", "tap HAPPY LIFE CLUB");
        var card = Post("/mba.example/HappylifeFSAPI/lornevia/GetBarcodeDetail/", new { USER_NAME = "1000012345" });

        Assert.Contains("== popup: PopUpInternetPage", offline);
        Assert.Contains("== page: HappyLifeClub", before);
        Assert.Contains("สแกนบาร์โค้ด", before);
        Assert.DoesNotContain("LbMemName", before);
        Assert.Contains("== page: PrivilegeV3", app.LogIn("สิทธิพิเศษ"));
        var after = app.Run("back");
        Assert.Contains($"#LbMemName \"{card["CUSTOMER_NAME"]}\"", after);
        Assert.Contains($"#LbMemID \"รหัสสมาชิกคลับ {card["MEMBER_NO"]}\"", after);
    }

    [Fact]
    public void Redeeming_shows_the_servers_code_which_refuses_a_second_one_and_records_its_use()
    {
        using var app = new FormsSession();
        LogIn(app);
        var popup = app.Run(Links + "privilege/2002", "tap ButtonRedeemT", "answer ยืนยัน");
        var coupon = Coupons().Single(c => (int)c["PrivilegeId"] == 2002);

        Assert.Contains($"#lbCode \"{coupon["RedeemCode"]}\"", popup);
        Assert.Contains($"(reads: {coupon["RedeemCode"]})", popup);
        Assert.Equal("ท่านใช้สิทธิ์ครบตามจำนวนที่กำหนดแล้ว", (string)Post(Priv + "redeem", new { userMembershipID = "1000012345", privilegeId = 2002 })["ErrorMessage"]);
        var used = app.Run("tap btUseCode", "answer ยืนยัน");
        Assert.DoesNotContain("ButtonRedeemT", used);
        Assert.Contains("\"สิทธิ์คงเหลือ 19\"", used);
        Assert.True((bool)Coupons().Single(c => (int)c["PrivilegeId"] == 2002)["IsUserUsed"]);
        Assert.Contains("\"คุณใช้สิทธิ์ครบแล้ว\"", app.Run(Links + "privilege/2002"));
    }

    [Fact]
    public void The_older_privilege_pages_give_a_code_once_show_the_card_and_keep_favourites_on_the_server()
    {
        using var app = new FormsSession();
        LogIn(app);
        JsonNode[] Favourites() => Post("/mba.example/HappylifeFSAPI/lornevia/GetDataFavouritePrivilegeByNameId/", new { CustId = "1000012345" })["Data"].AsArray().ToArray();

        Assert.Contains("CachedImage [tap] \"heart_T\"", app.Run(Links + "privilegecategory/1", "tap heart_F"));
        Assert.Equal(new[] { 2002, 2001 }, Favourites().Select(f => (int)f["PRIVILEGE_ID"]));
        var favourites = app.Run("tap FavouriteBar");
        Assert.Contains("== page: PrivilegeFavourite", favourites);
        Assert.Contains("p2001.jpg", favourites);
        Assert.Contains("Image #Fav_F \"heart_F\"", app.Run("tap p2001.jpg", "tap Stack_Faverite"));
        Assert.Equal(new[] { 2002 }, Favourites().Select(f => (int)f["PRIVILEGE_ID"]));

        Assert.Contains("#LbMemID \"รหัสสมาชิกคลับ HLC0000123\"", app.Run("tap รับสิทธิ์"));
        var code = app.Run("back", "back", "back", "tap p2004.jpg", "tap รับสิทธิ์", "tap btOk");
        var coupon = Coupons().Last(c => (int)c["PrivilegeId"] == 2004);
        Assert.Contains($"ITF image\" (reads: {coupon["RedeemCode"]})", code);
        Assert.Contains("คุณได้รับสิทธิ์ร่วมรายการนี้ไปแล้ว", app.Run("back"));
    }
}
