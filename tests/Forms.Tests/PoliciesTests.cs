// Policies, insured card, benefits, e-loan and e-withdraw, e-service and health services, and the analytics call forms, run from the start of the Forms app with the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class PoliciesTests : IClassFixture<PoliciesTests.PolicyTab>
{
    /// <summary>One session for the tests that start on the policies tab, logged in there as somchai; each test ends back on that tab.</summary>
    public sealed class PolicyTab : IDisposable
    {
        public readonly FormsSession App = new FormsSession();
        public PolicyTab() => App.LogIn("ข้อมูลกรมธรรม์");
        public void Dispose() => App.Dispose();
    }

    readonly FormsSession app;
    public PoliciesTests(PolicyTab tab) => app = tab.App;

    internal static readonly JsonNode Somchai = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))["customers"].AsArray().First(c => (string)c["USERNAME"] == "somchai");
    internal static JsonNode Policy(string no) => Somchai["policies"].AsArray().First(p => (string)p["POLICY"] == no);
    internal static string Money(JsonNode n) => ((decimal)n).ToString("#,##0.00");

    /// <summary>Posts to the server stand-in and returns the output of its answer, parsed.</summary>
    internal static JsonNode Api(string path, object body)
    {
        var answer = new HttpClient().PostAsync(FormsSession.Url + path, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        var json = JsonNode.Parse(answer);
        return json["output"] is JsonValue v && v.TryGetValue(out string s) ? JsonNode.Parse(s) : json;
    }

    [Fact]
    public void The_policies_tab_lists_the_customers_policies_and_a_policy_shows_its_coverage_and_links()
    {
        var policies = Api("/mba.example/HappylifeFSAPI/lornevia/GetCustomerPolicy/", new { NameId = (string)Somchai["NAME_ID"] })["CUSTOMER_POLICY_DATA"].AsArray();
        var loanable = Api("/mba.example/HappylifeFSAPI/LORNEVIA/ApiELoan/policys", new { NationId = (string)Somchai["NAME_ID"] })["data"]["policys"][0];
        var list = app.Run("show");

        Assert.Contains("== page: Insurance ", list);
        Assert.True(policies.Count > 1);
        foreach (var p in policies) Assert.Contains($"\"กรมธรรม์เลขที่ {p["POLICY"]}\"", list);

        var detail = app.Run($"tap กรมธรรม์เลขที่ {loanable["policyNo"]}");
        var policy = Policy((string)loanable["policyNo"]);
        Assert.Contains($"#LB_PlanName \"{policy["TITLE"]}\"", detail);
        Assert.Contains($"#LB_Summary \"{Money(policy["SUMM"])}\"", detail);
        Assert.Contains($"#LbCV \"{Money(policy["CV"])}\"", detail);
        Assert.Contains("== page: InsurancePayment ", app.Run("tap btnPayment"));
        app.Run("back");
        Assert.Contains($"#lbR1AC \"{Money(policy["SUMM"])} บาท\"", app.Run("tap สิทธิประโยชน์"));
        app.Run("back");
        var loan = app.Run("tap btnTakeLoan", "wait 1.5");
        Assert.Contains($"verificationID=EL{loanable["policyId"]}&", loan);
        Assert.Contains("== popup: PopupEloanCondition ==", loan);
        Assert.Contains("== page: Insurance ", app.Run("back", "back", "back"));
    }

    [Fact]
    public void A_policy_that_cant_take_a_loan_shows_the_apps_message_and_a_deposit_can_be_withdrawn()
    {
        var unl = Policy("U7654321");
        var detail = app.Run("tap กรมธรรม์เลขที่ U7654321");

        Assert.Contains("\"ไม่สามารถกู้กรมธรรม์ได้\"", detail);
        Assert.Contains($"#LbEwithdrawAmount \"{Money(unl["DEPOSIT"])}\"", detail);
        Assert.Contains("ไม่พบข้อมูล token ของท่าน", app.Run("tap InformationIcon"));
        app.Run("answer ตกลง");
        var withdraw = app.Run("tap btnTakeEwithdraw", "wait 1.5");
        Assert.Contains($"/home/ewithdraw?verificationID=EW{unl["POLICY_ID"]}&", withdraw);
        Assert.Contains("== popup: PopupEwithdrawCondition ==", withdraw);
        app.Run("back", "back", "back");

        Assert.Contains("\"ไม่สามารถถอนเงินได้\"", app.Run("tap กรมธรรม์เลขที่ H5550001"));
        Assert.Contains("== page: Insurance ", app.Run("back"));
    }
}

/// <summary>The jobs that start from a landing-page tile or tab, each in its own session, as the tile itself logs in.</summary>
public class PolicyTileTests
{
    static readonly JsonNode Somchai = PoliciesTests.Somchai;
    static JsonNode Policy(string no) => PoliciesTests.Policy(no);
    static string Money(JsonNode n) => PoliciesTests.Money(n);
    static JsonNode Api(string path, object body) => PoliciesTests.Api(path, body);

    [Fact]
    public void The_insured_card_tab_shows_the_signed_in_customers_card()
    {
        using var s = new FormsSession();
        var card = s.LogIn("บัตรผู้เอาประกัน");

        Assert.Contains("== page: insured ", card);
        Assert.Contains($"#LbMemName \"{Somchai["NAME"]} {Somchai["SURNAME"]}\"", card);
        Assert.Contains($"#LbMemID \"รหัสสมาชิกคลับ {Somchai["MEMBER_NO"]}\"", card);
    }

    [Fact]
    public void The_benefits_tile_shows_the_coverage_each_policys_benefits_and_the_plan_calculators()
    {
        using var s = new FormsSession();
        var coverage = Api("/mba.example/JalvoTorAPIGateway/api/v1/GetDataPolicyBenefitCoverage", new { CustomerToken = (string)Somchai["NAME_ID"] });
        var riders = Somchai["policies"].AsArray().SelectMany(p => p["RIDERS"]?.AsArray() ?? new JsonArray()).ToList();

        var item = s.LogIn("ผลประโยชน์ตามกรมธรรม์");
        Assert.Contains($"#lbR1AC \"{coverage["LIFE_GROUP"]["SUM_BENEFIT_DISPLAY"]}\"", item);
        Assert.Contains($"#lbR2AC \"{coverage["IPD_GROUP"]["SUM_BENEFIT_DISPLAY"]}\"", item);
        var rows = s.Run("tap ImgR1AC");
        foreach (var p in coverage["LIFE_GROUP"]["POLICY_LIST"].AsArray()) Assert.Contains($"\"{p["POLICY_NO"]}\"", rows);
        var detail = s.Run("tap T1234567");
        Assert.Contains("== page: BenefitItemDetail ", detail);
        var maturity = Policy("T1234567")["BENEFITS"].AsArray().First(b => (string)b["GROUP"] == "MATURITY");
        Assert.Contains($"\"{maturity["TITLE"]}: {maturity["DETAIL"]} ({Money(maturity["AMOUNT"])} บาท)\"", detail);
        Assert.Contains($"\"{Policy("T1234567")["RIDERS"][0]["PLAN_TITLE"]} : \"", detail);
        var death = Policy("U8880001")["BENEFITS"].AsArray().First(b => (string)b["GROUP"] == "DEATH");
        Assert.Contains($"\"{death["TITLE"]}: {death["DETAIL"]} ({Money(death["AMOUNT"])} บาท)\"", s.Run("back", "tap U8880001"));

        s.Run("back", "tap btnViewFull");
        var all = s.Run("tap LabelPayMent");
        Assert.Contains("== page: BenefitAll ", all);
        foreach (var r in riders) Assert.Contains($"\"{r["PLAN_TITLE"]}\"", all);

        s.Run("back", "back");
        Assert.Contains("== page: Sickness ", s.Run("tap tabR4UnAC"));
        s.Run("back");
        Assert.Contains("== page: Retire ", s.Run("tap tabR6UnAC"));
    }

    [Fact]
    public void A_riders_contract_shows_its_share_of_the_rider_sum_and_a_benefit_its_detail_lines()
    {
        using var s = new FormsSession();
        var rider = Policy("H5550001")["RIDERS"].AsArray().First(r => (string)r["DISPLAY_HL"] == "Y");
        s.LogIn("ผลประโยชน์ตามกรมธรรม์");

        s.Run("tap btnViewFull", "tap กรมธรรม์เลขที่ H5550001");
        var promise = s.Run("tap BlueIicon");
        Assert.Contains("== page: BenefitDetailPromise ", promise);
        foreach (var c in rider["CONTRACT"].AsArray())
            Assert.Matches(Regex.Escape($"\"{c["TITLE"]}\"") + @"\s+Label " + Regex.Escape($"\"{(decimal)rider["SUMM"] * (decimal)c["RATE"] / 100:#,##0.00} บาท\""), promise);

        s.Run("back", "back", "tap กรมธรรม์เลขที่ T1234567");
        var special = s.Run("tap BlueIicon");
        var maturity = Policy("T1234567")["BENEFITS"].AsArray().First(b => (string)b["GROUP"] == "MATURITY");
        Assert.Contains("#txtHeader \"เงินครบกำหนด\"", special);
        Assert.Contains($"\"{maturity["TITLE"]}: {maturity["DETAIL"]} ({Money(maturity["AMOUNT"])} บาท)\"", special);
    }

    [Fact]
    public void The_e_loan_tile_opens_the_web_view_and_its_page_opens_the_loan_steps_and_alerts()
    {
        using var s = new FormsSession();

        var web = s.LogIn("กรมธรรม์ (E-Loan)");
        Assert.Contains("== page: WebViewEloan_Ewithdraw ", web);
        Assert.Contains($"/EloanEwithdraw-v2/home/eloan?verificationID=&nameId={Somchai["NAME_ID"]}&type_page=A", web);
        Assert.Contains("== page: InsuranceTakeLoan ", s.Run("web elon_page10|501001"));
        Assert.Contains("/lornevia/LoanForm.pdf\"", s.Run("tap ดาวน์โหลดแบบฟอร์ม"));
        s.Run("back", "back");
        var alert = s.Run("web ALERT|จำนวนเงินที่ขอกู้เกินวงเงินที่กู้ได้|ตกลง");
        Assert.Contains("== popup: PopupAlertText ==", alert);
        Assert.Contains("\"จำนวนเงินที่ขอกู้เกินวงเงินที่กู้ได้\"", alert);
        Assert.DoesNotContain("popup: PopupAlertText", s.Run("tap ตกลง"));
    }

    [Fact]
    public void The_e_service_tile_opens_the_policy_service_page()
    {
        using var s = new FormsSession();

        var page = s.LogIn("ขอเปลี่ยนข้อมูลกรมธรรม์");
        Assert.Contains("== page: eServiceLanding ", page);
        Assert.Contains(FormsSession.Url + "/mba.example/eServices/Redirect/PolicyService\"", page);
    }

    [Fact]
    public void The_health_services_tile_opens_its_web_page_and_the_health_banner_the_covid19_service_after_log_in()
    {
        using var s = new FormsSession();

        var health = s.Run("tap บริการด้านสุขภาพ");
        Assert.Contains("== page: WebLanding ", health);
        Assert.Contains("/HealthCenter/th?", health);
        s.Run("back");
        var banners = JsonNode.Parse(new HttpClient().GetStringAsync(FormsSession.Url + "/hpl.example/lornevia_SmcMobile/api/v1/banners/list/0,1000").Result).AsArray();
        var covid = banners.Select((b, i) => (b, i)).First(x => ((string)x.b["URL"] ?? "").Contains("weblanding/covid19"));
        s.Run($"select MyCarouselView {covid.i}");

        var page = s.LogIn(((string)covid.b["Photo"]).Split('/').Last());
        Assert.Contains("== page: eServiceLanding ", page);
        Assert.Contains(FormsSession.Url + "/mba.example/eServices/RedirectCovid19/\"", page);
    }

    [Fact]
    public void The_first_commit_analytics_calls_send_their_event_parameters()
    {
        using var s = new FormsSession();
        var hospital = JsonNode.Parse(new HttpClient().GetStringAsync(FormsSession.Url + "/hpl.example/lornevia_SmcMobile/api/v1/hospitals/list/0,10000").Result).AsArray()
            .First(h => (bool)h["IsPartner"] && (string)h["Mobile"] != "");

        s.Run("tap ค้นหาโรงพยาบาล");
        Assert.Contains($"[phone] analytics event: claim event_action=click-hospitail_telephone, event_label={hospital["Name"]}", s.Run($"tap {hospital["Mobile"]}"));
        s.Run("back");
        s.LogIn("ผลประโยชน์ตามกรมธรรม์");
        s.Run("tap btnViewFull");
        Assert.Contains("[phone] analytics event: insurance_benefits event_action=click-policy_benefit_tab-รวมผลประโยชน์ของสัญญาเพิ่มเติม, event_label=screen-insurance_benefits", s.Run("tap LabelPayMent"));
        s.Run("back");
        Assert.Contains($"[phone] analytics event: insurance_benefits event_action=click-policy_benefit_tab-รวมผลประโยชน์ของสัญญาเพิ่มเติม, event_label=policy-{Policy("T1234567")["TITLE"]}",
            s.Run("tap กรมธรรม์เลขที่ T1234567"));
    }
}
