// The Forms app's log-in, PIN, OTP, registration, consent, terms, tutorial, settings, my information and tabs, run on the device with the server stand-in.
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

public class AccountTests
{
    static string[] Pin(string digits) => digits.Select(d => "tap x" + d).ToArray();

    static JsonNode Hs(string name, object body)
    {
        var reply = new HttpClient().PostAsJsonAsync(FormsSession.Url + "/mba.example/HappylifeFSAPI/lornevia/" + name, body).Result.Content.ReadAsStringAsync().Result;
        return JsonNode.Parse((string)JsonNode.Parse(reply)["output"]);
    }

    static JsonNode LastSms(string phone) => JsonNode.Parse(new HttpClient().GetStringAsync(FormsSession.Url + "/_stub/sms").Result).AsArray().Last(s => (string)s["phone"] == phone);

    static string Consents(string nameId) =>
        string.Join(",", Hs("ConsentService/GetSiteCode", new { SiteCode = "HL_Consent", NameId = nameId }).AsArray().Select(c => (string)c["ConsentCode"] + "=" + (string)c["ConsentStatus"]));

    [Fact]
    public void Password_and_pin_open_the_tapped_tiles_page_and_each_mistake_shows_the_apps_message()
    {
        using var app = new FormsSession();
        app.Run("tap เคลม");

        Assert.Contains("\"กรุณายอมรับเงื่อนไขการใช้งาน / ก่อน Login เข้าสู่ระบบ\"", app.Run("tap GdLogInClick"));
        Assert.Contains("\"กรุณากรอก Username และ Password ของท่าน\"", app.Run("answer OK", "tap CheckRole", "tap GdLogInClick"));
        Assert.Contains("\"กรุณากรอก Username และ Password ของท่านให้ถูกต้อง\"", app.Run("answer OK", "type EnUser somchai", "type EnPass Wrong#1", "tap GdLogInClick"));
        Assert.Contains("== popup: PopupLoginPin", app.Run("answer OK", "type EnPass Happy@2024", "tap GdLogInClick"));
        Assert.Contains("\"รหัส PIN ไม่ถูกต้อง (ครั้งที่ 1/5)\"", app.Run(Pin("111111")));
        app.Run("answer OK");

        Assert.Contains("== page: PopupTC", app.Run(Pin("123456")));
        var screen = app.Run("tap ปิด", "tap consentList[0]/ยินยอม", "tap consentList[1]/ยินยอม", "tap submitBtn");
        Assert.Contains("== page: Claim \"เคลม\"", screen);
        Assert.DoesNotContain("== popup", screen);
    }

    [Fact]
    public void Five_wrong_pins_end_the_log_in_and_the_password_is_asked_again()
    {
        using var app = new FormsSession();
        app.Run("tap เคลม", "type EnUser somchai", "type EnPass Happy@2024", "tap CheckRole", "tap GdLogInClick");
        for (var i = 1; i < 5; i++)
        {
            Assert.Contains($"(ครั้งที่ {i}/5)", app.Run(Pin("000000")));
            app.Run("answer OK");
        }

        Assert.Contains("ท่านใส่รหัส PIN ผิดเกินจำนวนครั้งที่กำหนด", app.Run(Pin("000000")));
        var screen = app.Run("answer ตกลง");
        Assert.EndsWith("== popup: PopupLoginPage \"เข้าสู่ระบบ\" ==", screen.Split('\n').Last(l => l.StartsWith("==")));
        Assert.Contains("Entry #EnUser \"\"", screen);
    }

    [Fact]
    public void A_customer_who_holds_no_policy_reaches_UserIsP_from_any_tile()
    {
        using var app = new FormsSession();

        var screen = app.LogIn("เคลม", "prospect01", "Guest@2024");
        Assert.Contains("== page: UserIsP", screen);
        Assert.Contains("ไม่พบข้อมูลกรมธรรม์ของท่าน", screen);
        Assert.Contains("== page: UserIsP", app.Run("back", "tap ชำระเงิน/ใบแจ้งเตือนชำระเบี้ย"));
    }

    [Fact]
    public void A_first_log_in_without_a_pin_sets_one_and_the_next_log_in_asks_for_it()
    {
        using var app = new FormsSession();
        app.Run("tap เมนูอื่นๆ", "tap ตั้งค่า", "type EnUser suda", "type EnPass Suda#5678", "tap CheckRole");

        Assert.Contains("== popup: PopupLoginSettingPin", app.Run("tap GdLogInClick"));
        Assert.Contains("\"กรุณากรอก Pin ให้ครบ 6 หลัก\"", app.Run(Pin("2468").Append("tap NextToLoginPin").ToArray()));
        Assert.Contains("\"บันทึกสำเร็จ\"", app.Run(Pin("02").Prepend("answer OK").Append("tap NextToLoginPin").ToArray()));
        Assert.True((bool)Hs("ThisUserHasPin", new { nameID = "1000067890" })["Data"]);
        Assert.Contains("== popup: PopupLoginPin", app.Run("answer OK"));
        Assert.Contains("== page: PopupTC", app.Run(Pin("246802")));
        Assert.Contains("\"สุดา รักษ์ไทย\"", app.Run("tap ปิด", "tap consentList[0]/ยินยอม", "tap consentList[1]/ยินยอม", "tap submitBtn"));

        app.Run("tap ออกจากระบบ", "type EnUser suda", "type EnPass Suda#5678", "tap CheckRole");
        Assert.Contains("== popup: PopupLoginPin", app.Run("tap GdLogInClick"));
        Assert.Contains("== page: TermsLaunchPage", app.Run(Pin("246802")));
        Assert.Contains("#LBCustomerName \"คุณสุดา รักษ์ไทย\"", app.Run("tap ImageClose", "tap ยินยอม"));
        Assert.Equal("Y", (string)Hs("ConsentService/GetSiteCode", new { SiteCode = "HL_TermCon", NameId = "1000067890" })[0]["ConsentStatus"]);
    }

    [Fact]
    public void The_pin_is_changed_with_an_otp_that_must_match_and_a_forgotten_pin_is_set_again_after_the_password()
    {
        using var app = new FormsSession();
        app.Run("tap เคลม", "type EnUser somchai", "type EnPass Happy@2024", "tap CheckRole", "tap GdLogInClick");

        Assert.Contains("#MenuTitle \"ระบุ PIN เดิม\"", app.Run("tap BtnCreateNewPin"));
        Assert.Contains("#MenuTitle \"ตั้งค่า PIN ใหม่\"", app.Run(Pin("123456").Append("tap NextToLoginPin").ToArray()));
        var screen = app.Run(Pin("654321").Append("tap NextToLoginPin").ToArray());
        var sms = LastSms("0812345678");
        Assert.Contains($"#telAndRefLabel \"08XXXX5678 รหัสอ้างอิง {sms["ref"]}\"", screen);
        var otp = (string)sms["otp"];

        Assert.Contains("\"รหัส OTP ไม่ถูกต้อง กรุณาลองใหม่อีกครั้ง\"", app.Run(Pin(otp == "000000" ? "111111" : "000000").Append("tap NextToSettingPin").ToArray()));
        Assert.Contains("\"แก้ไข Pin สำเร็จ\"", app.Run(Pin(otp).Prepend("answer OK").Append("tap NextToSettingPin").ToArray()));
        Assert.Contains("\"รหัส PIN ไม่ถูกต้อง (ครั้งที่ 1/5)\"", app.Run(Pin("123456").Prepend("answer OK").ToArray()));

        Assert.Contains("== popup: PopupLoginPage", app.Run("answer OK", "tap BtnForgetPin"));
        app.Run("type EnUser somchai", "type EnPass Happy@2024", "tap CheckRole");
        Assert.Contains("#MenuTitle \"ตั้งค่า PIN\"", app.Run("tap GdLogInClick"));
        Assert.Contains("\"ทำการบันทึก PIN สำเร็จ\"", app.Run(Pin("987654").Append("tap NextToLoginPin").ToArray()));
        Assert.Contains("== page: PopupTC", app.Run(Pin("987654").Prepend("answer OK").ToArray()));
    }

    [Fact]
    public void The_log_in_popup_opens_the_forgotten_name_and_password_pages_the_conditions_and_registration()
    {
        using var app = new FormsSession();
        app.Run("tap เคลม");

        var screen = app.Run("tap forgotUserName");
        Assert.Contains("#LbTitle \"ลืมชื่อผู้ใช้งาน\"", screen);
        Assert.Contains("\"https://signup.example/register/home/Forgetusername?APP_CODE=HAPPY_LIFE\"", screen);
        screen = app.Run("tap btnClose", "tap forgotPassword");
        Assert.Contains("#LbTitle \"ลืมรหัสผ่านผู้ใช้งาน\"", screen);
        Assert.Contains("\"https://signup.example/register/home/Forgetpassword?APP_CODE=HAPPY_LIFE\"", screen);
        screen = app.Run("tap btnClose", "tap BtnSumClaim");
        Assert.Contains("#LbTitle \"สมัครสมาชิก\"", screen);
        Assert.Contains("\"https://signup.example/register/individual/signup?APP_CODE=HAPPY_LIFE\"", screen);

        Assert.Contains("== popup: PopupCondition", app.Run("tap btnClose", "tap LbShowCondition"));
        Assert.Contains("\"CheckBoxIconSelect.png\"", app.Run("tap ยอมรับ"));
        Assert.Contains("== popup: PopupLoginPin", app.Run("type EnUser somchai", "type EnPass Happy@2024", "tap GdLogInClick"));
    }

    [Fact]
    public void Each_consent_is_given_or_refused_stored_by_the_server_and_shown_the_next_time()
    {
        using var app = new FormsSession();
        app.Run("tap เมนูอื่นๆ", "tap ตั้งค่า", "type EnUser somchai", "type EnPass Happy@2024", "tap CheckRole", "tap GdLogInClick");
        Assert.Contains("#contentLb \"บริษัทเก็บรวบรวมและใช้ข้อมูลส่วนบุคคลตามนโยบายนี้\"", app.Run(Pin("123456")));
        var screen = app.Run("tap ปิด");
        Assert.Contains("ความยินยอมเพื่อการตลาด", screen);
        Assert.Contains("ความยินยอมเปิดเผยข้อมูลแก่พันธมิตร", screen);

        Assert.Contains("\"กรุณากรอกข้อมูลให้ครบ\"", app.Run("tap consentList[0]/ยินยอม", "tap submitBtn"));
        screen = app.Run("answer OK", "tap consentList[1]/ไม่ยินยอม");
        Assert.Contains("Image \"CircleSelectIcon.png\"\n        Label \"ไม่ยินยอม\"", screen.Replace("\r", ""));
        Assert.Contains("== page: PageSetting", app.Run("tap submitBtn"));
        Assert.Equal("CS_MKT=Y,CS_PARTNER=N", Consents("1000012345"));

        app.Run("tap การจัดการความเป็นส่วนตัว");
        screen = app.Run("select consentList 1").Replace("\r", "");
        Assert.Contains("#nameLb \"ความยินยอมเปิดเผยข้อมูลแก่พันธมิตร\"", screen);
        Assert.Contains("#cancelFlag [tap]\n      Image \"CircleSelectIcon.png\"", screen);
        Assert.Contains("\"บันทึกข้อมูลแล้ว\"", app.Run("tap ยินยอม"));
        Assert.Equal("CS_MKT=Y,CS_PARTNER=Y", Consents("1000012345"));
        Assert.DoesNotContain("#chkboxStk", app.Run("answer OK", "back", "select consentList 1"));
    }

    [Fact]
    public void Settings_show_the_customer_and_open_terms_privacy_consents_and_tutorial_and_log_out_to_the_landing_page()
    {
        using var app = new FormsSession();
        app.Run("tap เมนูอื่นๆ");
        var screen = app.LogIn("ตั้งค่า");
        Assert.Contains("== page: PageSetting", screen);
        Assert.Contains("\"สมชาย ใจดี\"", screen);

        Assert.Contains("[phone] push unsubscribe: mas", app.Run("tap on"));
        Assert.Contains("ผู้ใช้บริการตกลงปฏิบัติตามข้อกำหนดการใช้งานแอปพลิเคชัน", app.Run("tap ข้อตกลงและเงื่อนไขการใช้บริการ"));
        Assert.Contains("== page: PageSetting", app.Run("tap ยินยอม", "tap ImageClose", "tap เมนูอื่นๆ", "tap ตั้งค่า"));
        Assert.Contains("บริษัทเก็บรวบรวม ใช้ และเปิดเผยข้อมูลส่วนบุคคลตามกฎหมาย", app.Run("tap นโยบายคุ้มครองข้อมูลส่วนบุคคล"));
        Assert.Contains("== page: ConsentMainPage", app.Run("tap ปิด", "tap การจัดการความเป็นส่วนตัว"));
        screen = app.Run("back", "tap แนะนำการใช้งาน");
        Assert.Contains("\"เริ่มต้นใช้งานแอป\"", screen);
        Assert.DoesNotContain("ฟีเจอร์ที่กำลังจะมา", screen);
        Assert.Contains("[phone] browser (External): https://www.youtube.com/watch?v=", app.Run("select tutorList 1")); // the security video, an outside site
        Assert.Contains("\"ดูกรมธรรม์ทั้งหมดในที่เดียว\"", app.Run("select tutorList 0"));
        Assert.Contains("Switch [tap] \"off\"\n  Label \"เปิดใช้งานระบบสแกนลายนิ้วมือ/ใบหน้า\"", app.Run("back", "back").Replace("\r", ""));

        Assert.Contains("== popup: PopupLoginPage", app.Run("tap ออกจากระบบ"));
        screen = app.Run("tap ยกเลิก");
        Assert.Contains("== page: LandingPage", screen);
        Assert.DoesNotContain("LBCustomerName", screen);
    }

    [Fact]
    public void Biometric_log_in_is_turned_on_after_the_pin_only_where_the_phone_has_a_sensor()
    {
        using var app = new FormsSession();
        app.Run("tap เมนูอื่นๆ");
        app.LogIn("ตั้งค่า");

        Assert.Contains("\"ระบบสแกนลายนิ้วมือ/ใบหน้า ไม่สามารถใช้งานได้\"", app.Run("set biometrics none", "tap off"));
        Assert.Contains("Switch [tap] \"off\"", app.Run("answer ตกลง", "set biometrics true"));
        Assert.Contains("== popup: PopupLoginPin", app.Run("tap off"));
        var screen = app.Run(Pin("123456"));
        Assert.DoesNotContain("== popup", screen);
        Assert.DoesNotContain("Switch [tap] \"off\"", screen);
    }

    [Fact]
    public void Removing_the_account_opens_the_servers_deletion_page_and_logs_out_when_it_completes()
    {
        using var app = new FormsSession();
        app.Run("tap เมนูอื่นๆ");
        app.LogIn("ตั้งค่า");

        Assert.Contains("\"https://mba.example/AccountDeletion?ticket=", app.Run("tap ลบบัญชีผู้ใช้"));
        Assert.Contains("\"ท่านได้ทำการยกเลิกการลบบัญชีผู้ใช้งาน\"", app.Run("browse https://mba.example/CancelRemoveAccount"));
        Assert.Contains("\"สมชาย ใจดี\"", app.Run("answer ตกลง"));
        Assert.Contains("\"ท่านได้ทำการลบบัญชีผู้ใช้งานสำเร็จ\"", app.Run("tap ลบบัญชีผู้ใช้", "browse https://mba.example/CompleteRemoveAccount"));
        var screen = app.Run("answer ตกลง");
        Assert.Contains("== popup: PopupLoginPage", screen);
        Assert.Contains("\"เปลี่ยนผู้ใช้งาน หรือ Signoff\"", screen);
    }

    [Fact]
    public void My_information_shows_the_signed_in_customers_details_from_the_server()
    {
        using var app = new FormsSession();
        var info = Hs("RequestCI", new { nameID = "1000012345" })["INFORMATION"];

        Assert.Contains("== page: CustomerProfile \"ข้อมูลของฉัน\"", app.LogIn("ข้อมูลของฉัน"));
        var screen = app.Run("tap ข้อมูลส่วนตัว").Replace("\r", "");
        Assert.Contains($"#LabelFullName \"{info["NAME"]} {info["SURNAME"]}\"", screen);
        Assert.Contains($"#LbPhone \"{info["MOBILE"]}\"", screen);
        Assert.Contains($"#LbEmail \"{info["EMAIL"]}\"", screen);
        Assert.Contains($"#LbLine \"{info["LINE_ID"]}\"", screen);
        Assert.Contains($"#LbFacebook \"{info["FACEBOOK"]}\"", screen);
        Assert.Contains("Image \"CheckBoxIconSelect.png\"\n            Label \"วิ่ง\"", screen);
        Assert.Contains("Image \"CheckBoxIcon.png\"\n            Label \"โยคะ\"", screen);
        Assert.DoesNotContain("== alert", screen);
    }

    [Fact]
    public void The_bottom_tabs_and_the_other_menus_page_open_their_pages_through_the_log_in()
    {
        using var app = new FormsSession();

        Assert.Contains("#LbMemID \"รหัสสมาชิกคลับ HLC0000123\"", app.LogIn("บัตรผู้เอาประกัน"));
        app.Run("back", "tap ImageClose");
        Assert.Contains("== page: PrivilegeV3", app.Run("tap MenuTab3"));
        Assert.Contains("== page: Insurance", app.Run("back", "tap MenuTab4"));
        Assert.Contains("== page: NewMenuPage", app.Run("back", "tap MenuTab1"));
        Assert.Contains("== page: ListPersonalHistoryStatement", app.Run("tap ประวัติรายการ"));
        Assert.Contains("== page: BarcodePage", app.Run("back", "tap บัตรสมาชิก"));
        Assert.Contains("== page: PageSetting", app.Run("back", "tap ตั้งค่า"));
    }
}
