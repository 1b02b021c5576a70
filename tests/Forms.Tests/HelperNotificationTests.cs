// Hospitals, emergency and contact calls, send message, Lornevia EveryCare, notifications (paging, swipe, detail, image, badge), tapped push notifications and app links.
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

/// <summary>Jobs with no log-in, on one session.</summary>
public class HelperTests : IClassFixture<FormsSession>
{
    static readonly HttpClient Http = new HttpClient();
    readonly FormsSession app;

    public HelperTests(FormsSession app)
    {
        this.app = app;
        for (var i = 0; i < 5 && !app.Run("show").Contains("== page: LandingPage"); i++) app.Run("back");
    }

    static async Task<JsonArray> Get(string path) => JsonNode.Parse(await Http.GetStringAsync(FormsSession.Url + path)).AsArray();

    [Fact]
    public async Task Partner_hospitals_from_the_server_are_searched_by_name_and_province_then_called_and_routed()
    {
        var partners = (await Get("/hpl.example/lornevia_SmcMobile/api/v1/hospitals/list/0,10000")).Where(h => (bool)h["IsPartner"]).Select(h => (string)h["Name"]).ToList();
        var screen = app.Run("tap ค้นหาโรงพยาบาล");
        Assert.All(partners, name => Assert.Contains("Label \"" + name + "\"", screen));

        screen = app.Run("type EntryHospitalName สุขใจ", "tap ImageSerach");
        Assert.Contains("Label \"สุขใจ\"", screen);
        Assert.DoesNotContain("กรุงสยาม", screen);

        screen = app.Run("type EntryHospitalName ", "pick ddlProvice เชียงใหม่", "tap ImageSerach");
        Assert.Contains("Label \"นครพิงค์เวชการ\"", screen);
        Assert.DoesNotContain("สุขใจ", screen);

        screen = app.Run("tap นครพิงค์เวชการ");
        Assert.Contains("#LbName \"โรงพยาบาลนครพิงค์เวชการ\"", screen);
        Assert.Contains("#LbAddress \"20 ถนนนิมมานเหมินท์ เชียงใหม่\"", screen);
        Assert.Contains("[phone] dial: 0537778888", app.Run("tap LbTel"));
        Assert.Contains("[phone] open: https://www.google.com/maps/dir/?api=1&origin=&destination=18.7996,98.9679", app.Run("tap BtGoogle"));

        // Back on the list: each partner once on the map, and a search sends its analytics event once.
        Assert.Equal(partners.Count, Regex.Matches(app.Run("back"), "CustomPin ").Count);
        Assert.Single(Regex.Matches(app.Run("tap ImageSerach"), "event_action=click-seach_hospital"));
    }

    [Fact]
    public void The_general_hospitals_tab_lists_the_others_whose_detail_has_no_route_and_no_mobile_to_dial()
    {
        var screen = app.Run("tap ค้นหาโรงพยาบาล", "tap StkHospitalNotPartner");
        Assert.Contains("#LbNowShow \"รายชื่อโรงพยาบาลทั่วไป\"", screen);
        Assert.Contains("Label \"โรงพยาบาลล้านนาเวช\"", screen);
        Assert.DoesNotContain("สุขใจ", screen);

        screen = app.Run("tap โรงพยาบาลล้านนาเวช");
        Assert.Contains("#LbName \"โรงพยาบาลล้านนาเวช\"", screen);
        Assert.DoesNotContain("BtGoogle", screen);
        Assert.DoesNotContain("[phone] dial", app.Run("tap LbTel"));
    }

    [Fact]
    public void The_emergency_page_dials_the_medevac_hotline()
    {
        Assert.Contains("== page: Emergency", app.Run("tap แจ้งเหตุฉุกเฉิน"));
        Assert.Contains("[phone] dial: 025550100", app.Run("tap btCall"));
    }

    [Fact]
    public async Task Contact_us_dials_the_call_centre_and_a_sent_message_is_stored_on_the_server()
    {
        Assert.Contains("[phone] dial: 020000000", app.Run("tap ติดต่อเรา", "tap LbCall"));
        app.Run("back");

        var screen = app.Run("tap ส่งข้อความ", "type EntryFullName สมชาย ใจดี", "type EntryTel 0812345678", "type EntryEmail somchai@example.com",
            "type EditorMessage ขอทราบวันครบกำหนดชำระเบี้ย", "tap BtnSendEmail");
        Assert.Contains("\"ส่งข้อความ สำเร็จ\"", screen);
        Assert.Contains("== page: LandingPage", app.Run("answer OK"));
        var stored = (await Get("/_stub/messages")).Last();
        Assert.Equal("ขอทราบวันครบกำหนดชำระเบี้ย", (string)stored["MESSAGE"]);
        Assert.Equal("somchai@example.com", (string)stored["EMAIL"]);
        Assert.Equal("สมชาย ใจดี", (string)stored["FULLNAME"]);
    }

    [Fact]
    public async Task An_empty_message_is_refused_with_the_apps_own_message_and_nothing_is_stored()
    {
        var before = (await Get("/_stub/messages")).Count;
        var screen = app.Run("tap ส่งข้อความ", "type EntryFullName สมชาย ใจดี", "type EntryEmail somchai@example.com", "tap BtnSendEmail");
        Assert.Contains("\"เกิดข้อผิดพลาดในการส่งข้อความ ต้องการส่งอีกครั้งหรือไม่?\"", screen);
        Assert.Contains("== page: SendMessage", app.Run("answer ยกเลิก"));
        Assert.Equal(before, (await Get("/_stub/messages")).Count);
    }

    [Fact]
    public void Lornevia_EveryCare_opens_from_the_club_hub_and_its_services_open_in_the_browser()
    {
        Assert.Contains("== page: LorneviaEveryCare", app.Run("tap HAPPY LIFE CLUB", "tap EveryCareIcon.png"));
        Assert.Contains("[phone] browser (SystemPreferred): https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareBefore#checkup", app.Run("tap lb1"));
    }

    [Fact]
    public void A_tapped_push_notification_opens_the_page_its_deep_link_names_else_the_apps_default_link()
    {
        Assert.Contains("== page: HappyEventDetail", app.Run("notify title=กิจกรรม app-deeplink=https://links.example/activity/301"));
        Assert.Contains("#WebTestHtml \"sampleapp://app.example/notification/\"", app.Run("back", "notify title=ข่าวสาร"));
    }
}

/// <summary>Jobs that log in or change what the app shows next: each test has its own session.</summary>
public class NotificationTests
{
    static readonly HttpClient Http = new HttpClient();

    static async Task<JsonArray> Notifications(string nameId)
    {
        var r = await Http.PostAsync(FormsSession.Url + "/mba.example/HappylifeFSAPI/lornevia/GetNotification", new StringContent("{\"NameId\":\"" + nameId + "\"}", Encoding.UTF8, "application/json"));
        return JsonNode.Parse((string)JsonNode.Parse(await r.Content.ReadAsStringAsync())["output"]).AsArray();
    }

    /// <summary>Back on the landing page after a first log-in: accepts the customer's terms and closes the event popup where they show.</summary>
    static string PastTermsAndEvent(FormsSession s, string screen)
    {
        for (var i = 0; i < 4 && (screen.Contains("popup: PopupEvent") || screen.Contains("page: TermsLaunchPage")); i++)
            screen = s.Run(screen.Contains("popup: PopupEvent") ? "tap ImageClose" : "tap ยินยอม");
        return screen;
    }

    [Fact]
    public async Task Notifications_are_the_customers_own_paged_swiped_opened_with_their_image_and_counted_on_the_bell()
    {
        using var own = new FormsSession();
        var news = (await Notifications("1000012345")).Where(n => (string)n["NOTIFICATION_GROUP"] == "NEWS").ToList();
        var screen = own.LogIn("MenuBell");
        Assert.Contains("#ResultInformation (10 items)", screen);
        Assert.Contains("\"" + (string)news[0]["TITLE"] + "\"", screen);
        Assert.Contains("#ResultInformation (" + news.Count + " items)", screen = own.Run("scroll ResultInformation"));
        Assert.Contains("\"" + (string)news.Last()["TITLE"] + "\"", screen);
        Assert.Contains("== alert: \"Swipe!\"", own.Run("tap ResultInformation[0]/ลบ"));

        screen = own.Run("answer OK", "tap TabNotification");
        Assert.Contains("#ResultNotification (2 items)", screen);
        screen = own.Run("tap ตรวจสุขภาพประจำปีฟรี");
        Assert.Contains("== page: NotificationDetail", screen);
        Assert.Contains("#ImageFileData [tap] \"https://hpl.example/images/noti_checkup.jpg\"", screen);
        screen = own.Run("tap ImageFileData");
        Assert.Contains("== page: PreviewImage", screen);
        Assert.Contains("Image \"https://hpl.example/images/noti_checkup.jpg\"", screen);

        var unread = (await Notifications("1000012345")).Count(n => (string)n["READ_FLG"] != "Y");
        Assert.Equal(1, unread);
        Assert.Contains("Label #MenuBadge \"" + unread + "\"", PastTermsAndEvent(own, own.Run("tap ปิด", "back", "back")));
    }

    [Fact]
    public void A_notifications_action_button_follows_its_deep_link()
    {
        using var own = new FormsSession();
        own.LogIn("MenuBell");
        var screen = own.Run("tap TabNotification", "tap แจ้งเตือนชำระเบี้ยประกันภัย");
        Assert.Contains("#LB_ActionButton \"ชำระเบี้ย\"", screen);
        Assert.Contains("OutstandingBalance", own.Run("tap ButtonAction"));
    }

    [Fact]
    public void Each_kind_of_app_link_opens_its_page()
    {
        using var own = new FormsSession();
        foreach (var (link, page) in new[]
        {
            ("https://links.example/activity/301", "HappyEventDetail"), ("https://links.example/activity", "HappyEvent"),
            ("https://links.example/reward", "ActivityPage"), ("https://links.example/privilegecategory/1", "Privilege2"),
            ("https://links.example/payment/ktb/ORD123", "PaySuccess"), ("https://links.example/payment/bay/ORD9?processingStatus=success&transactionReference=T77", "PaySuccess"),
            ("https://links.example/Payment/PAO/ORD5", "PaySuccess"), ("https://www.example.com/promo", "ShowWebView"),
            ("https://links.example/somewhere", "LandingPage"), ("https://links.example/emagazine", "EMagazine"),
        })
            Assert.Contains("== page: " + page + " ", own.Run("open " + link));
        own.Run("answer ตกลง");
        foreach (var link in new[] { "privilege/2001", "privilege", "eservice", "outstanding" })
        {
            Assert.Contains("== popup: PopupLoginPage", own.Run("open https://links.example/" + link));
            own.Run("tap MenuBack");
        }

        own.LogIn("MenuBell");
        PastTermsAndEvent(own, own.Run("back"));
        Assert.Contains("== page: Notification ", own.Run("open https://links.example/notification"));
    }
}
