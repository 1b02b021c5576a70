// The Forms app's claims (how to claim, claim forms, medical claim status and history, compensation claims), from the Claim hub.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

public sealed class SomchaiAtClaims : IDisposable
{
    public readonly FormsSession App = new FormsSession();
    public SomchaiAtClaims() => App.LogIn("เคลม");
    public void Dispose() => App.Dispose();
}

public class ClaimsTests : IClassFixture<SomchaiAtClaims>
{
    readonly FormsSession app;

    public ClaimsTests(SomchaiAtClaims s)
    {
        app = s.App;
        ToHub();
    }

    void ToHub()
    {
        for (var i = 0; i < 8 && !app.Run("show").Contains("== page: Claim \""); i++) app.Run("back");
    }

    static JsonNode Api(string route, string body)
    {
        var r = new HttpClient().PostAsync(FormsSession.Url + "/mba.example/HappylifeFSAPI/lornevia/" + route, new StringContent(body, Encoding.UTF8, "application/json")).Result;
        var output = (string)JsonNode.Parse(r.Content.ReadAsStringAsync().Result)["output"];
        return string.IsNullOrEmpty(output) ? null : JsonNode.Parse(output);
    }

    static string Get(string url) => new HttpClient().GetStringAsync(url).Result;

    static string Baht(JsonNode n) => ((decimal)n).ToString("N2", CultureInfo.InvariantCulture);

    [Fact]
    public void How_to_claim_leads_to_the_partner_hospitals_the_document_advice_and_the_questions()
    {
        Assert.Contains("== page: HowToClaim \"", app.Run("tap วิธีการ / ข้อแนะนำการเคลม"));
        Assert.Contains("== page: HowToClaimHospital", app.Run("tap ClaimHospital"));
        var hospitals = JsonNode.Parse(Get(FormsSession.Url + "/hpl.example/lornevia_SmcMobile/api/v1/hospitals/list/0,1000")).AsArray();
        var screen = app.Run("tap รายชื่อโรงพยาบาลคู่สัญญา");
        Assert.Contains("== page: Hospital ", screen);
        foreach (var h in hospitals.Where(h => (bool)h["IsPartner"])) Assert.Contains((string)h["Name"], screen);

        screen = app.Run("back", "tap btnHowToClaim", "tap ข้อแนะนำการเตรียมเอกสาร");
        Assert.Contains("== page: SuggestionClaim", screen);
        Assert.Contains("ระยะเวลาพิจารณาเคลม", screen);
        Assert.Contains("[phone] dial: 021234567", app.Run("tap LbPhone"));

        ToHub();
        Assert.Contains("== page: QuestionClaim", app.Run("tap คำถามที่พบบ่อย"));
        Assert.Contains("ดูผลประโยชน์ตามกรมธรรม์", app.Run("tap การเคลมแต่ละครั้งได้รับความคุ้มครองเท่าไหร่"));
    }

    [Fact]
    public void Claim_forms_are_listed_by_group_and_open_as_a_pdf()
    {
        var groups = Api("ClaimsGetGroup", "{}")["DataGroup"].AsArray();
        var screen = app.Run("tap ดาวน์โหลดฟอร์มเคลม");
        foreach (var g in groups) Assert.Contains((string)g["DESCRIPTION"], screen);

        var docs = Api("ClaimsGetGroupById", "[\"" + groups[0]["GROUP_ID"] + "\"]")["DataGroup"][0]["DOCUMENT"].AsArray();
        Assert.True(docs.Count > 1);
        screen = app.Run("tap " + groups[0]["DESCRIPTION"]);
        foreach (var d in docs) Assert.Contains((string)d["DOC_NAME"], screen);

        screen = app.Run("tap downloadBlue.png");
        Assert.Contains("== page: WebShowPDF", screen);
        Assert.Contains((string)docs[0]["URL"], screen);
        Assert.StartsWith("%PDF", Get((string)docs[0]["URL"]));
        Assert.Contains("[phone] open: " + docs[0]["URL"], app.Run("tap MenuBell", "answer ตกลง"));
    }

    [Fact]
    public void The_latest_medical_claim_shows_its_totals_its_policies_and_its_payees()
    {
        var latest = Api("ClaimsMedicalLatest", "{\"NameId\":\"1000012345\"}");
        var screen = app.Run("tap ประวัติเคลมค่ารักษาพยาบาล");
        Assert.Contains("เรียกร้องเคลมเลขที่ " + latest["clmDocNo"], screen);
        Assert.Contains(Baht(latest["recieptAmounts"]) + " บาท", screen);
        Assert.Contains((string)latest["stepDetail"], screen);

        var payNos = latest["clmPayNo"].ToJsonString();
        var groups = Api("ClaimsMedicalBenefitGroup", payNos).AsArray();
        Assert.True(groups.Count > 1);
        screen = app.Run("tap BtnSumClaim");
        Assert.Contains("== page: SumClaim", screen);
        foreach (var g in groups) Assert.Contains((string)g["benefitGroupName"], screen);
        Assert.Contains("#LbSumAll1 \"" + Baht(groups.Sum(g => (decimal)g["claimAmounts"])) + "\"", screen);
        Assert.Contains("#LbSumAll2 \"" + Baht(groups.Sum(g => (decimal)g["payAmounts"])) + "\"", screen);

        var policies = Api("ClaimsMedicalByPolicy", "[\"" + latest["clmDocNo"] + "\"]").AsArray();
        Assert.True(policies.Count > 1);
        screen = app.Run("back", "tap BtnOneClaim");
        foreach (var p in policies) Assert.Contains("กรมธรรม์เลขที่ " + p["policyNumber"], screen);
        var benefits = Api("ClaimsMedicalBenefitDetail", "{\"certNumber\":\"" + policies[0]["certNumber"] + "\",\"clmDocNo\":\"" + latest["clmDocNo"] + "\"}").AsArray()
            .SelectMany(b => b["benefitDetails"].AsArray()).ToList();
        screen = app.Run("tap แยกตามสัญญาเพิ่มเติม");
        Assert.Contains("ค่ารักษาพยาบาลตามกรมธรรม์เลขที่ " + policies[0]["policyNumber"], screen);
        foreach (var b in benefits) Assert.Contains((string)b["benefitName"], screen);

        var payees = Api("ClaimsMedicalPayee", payNos).AsArray();
        screen = app.Run("back", "back", "tap BtnGetClaim");
        Assert.Contains("== page: DetailGetClaim", screen);
        foreach (var p in payees) Assert.Contains(Baht(p["payAmounts"]), screen);
        Assert.Contains((string)payees.First(p => (string)p["payMode"] == "T")["accountNumber"], screen);
        Assert.Contains("เช็ค", screen);
        Assert.DoesNotContain("[crash]", screen);
    }

    [Fact]
    public void The_medical_claim_history_lists_the_claims_of_the_year_and_filters_by_the_month_of_the_incident()
    {
        var year = Api("ClaimsMedicalHistory", "{\"clntkey\":\"1000012345\",\"start_dt\":\"" + DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd") + "\",\"end_dt\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"}").AsArray();
        Assert.True(year.Count > 1);
        var screen = app.Run("tap ประวัติเคลมค่ารักษาพยาบาล", "tap LabelPayMent");
        Assert.Contains("== page: HistoryClaim", screen);
        foreach (var c in year) Assert.Contains((string)c["clmDocNo"], screen);

        var pending = year.First(c => c["documentRequest"].AsArray().Count > 0);
        var month = DateTime.Parse((string)pending["claimDate"]).Month;
        screen = app.Run("pick Con1 1", "pick Con2 " + month, "tap BtnSearchClaim");
        foreach (var c in year) Assert.Equal(DateTime.Parse((string)c["claimDate"]).Month == month, screen.Contains((string)c["clmDocNo"]));

        screen = app.Run("tap รายละเอียด");
        Assert.Contains("เรียกร้องเคลมเลขที่ " + pending["clmDocNo"], screen);
        screen = app.Run("tap Frame");
        Assert.Contains("== popup: PopUpDocumentRequest", screen);
        foreach (var d in pending["documentRequest"].AsArray()) Assert.Contains((string)d["documentName"], screen);

        screen = app.Run("tap ปิด", "back", "pick Con2 " + (month == 12 ? 11 : month + 1), "pick Con3 " + (month == 12 ? 10 : month), "tap BtnSearchClaim");
        Assert.Contains("กรุณาเลือกเดือน เริ่มต้นให้มากกว่า เดือนสิ้นสุด", screen);
        screen = app.Run("answer OK", "pick Con1 3", "pick Con2 0", "pick Con3 0", "tap BtnSearchClaim");
        Assert.Contains("ไม่พบข้อมูล", screen);
    }

    [Fact]
    public void The_latest_compensation_claim_shows_its_riders_and_payee_and_the_history_its_other_claims()
    {
        var latest = Api("ClaimsCompensatedLatest", "[\"1000012345\"]");
        var screen = app.Run("tap ประวัติเคลมค่าชดเชย");
        Assert.Contains("เรียกร้องเคลมเลขที่ " + latest["clmDocNo"], screen);
        Assert.Contains(Baht(latest["payAmounts"]) + " บาท", screen);

        var riders = Api("ClaimsCompensatedByClmDocNo", "[\"" + latest["clmDocNo"] + "\"]").AsArray();
        screen = app.Run("tap BtnDetailClaim");
        foreach (var r in riders) Assert.Contains((string)r["benefitName"], screen);
        Assert.Contains(Baht(riders.Sum(r => (decimal)r["payAmounts"])), screen.Substring(screen.IndexOf("รวมค่าชดเชยทั้งหมด")));

        var payee = Api("ClaimsCompensatedPayee", latest["clmPayNo"].ToJsonString())[0];
        screen = app.Run("back", "tap BtnGetClaim");
        Assert.Contains((string)payee["name"], screen);
        Assert.Contains((string)payee["accountNumber"], screen);

        var history = Api("ClaimsCompensatedHistory", "{\"userId\":\"1000012345\",\"startDate\":\"" + DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd") + "\"}").AsArray();
        Assert.True(history.Count > 1);
        screen = app.Run("back", "tap LabelPayMent");
        foreach (var c in history) Assert.Contains((string)c["clmDocNo"], screen);
        var older = history.Last();
        screen = app.Run("pick Con1 1", "pick Con2 " + DateTime.Parse((string)older["claimDate"]).Month, "tap BtnSearchClaim", "tap รายละเอียด");
        Assert.Contains("เรียกร้องสินไหมเลขที่ " + older["clmDocNo"], screen);
        var olderRiders = Api("ClaimsCompensatedByClmDocNo", "[\"" + older["clmDocNo"] + "\"]").AsArray();
        Assert.True(olderRiders.Count > 1);
        foreach (var r in olderRiders) Assert.Contains((string)r["benefitName"], screen);
    }

    [Fact]
    public void Without_a_network_a_claim_page_shows_the_apps_internet_message()
    {
        var screen = app.Run("set connected false", "tap ประวัติเคลมค่ารักษาพยาบาล");
        Assert.Contains("ไม่สามารถเชื่อมต่ออินเทอร์เน็ตได้", screen);
        Assert.Contains("== page: Claim \"", app.Run("set connected true", "tap ImageClose"));
    }
}

public class ClaimsEmptyTests
{
    [Fact]
    public void A_customer_with_no_claims_sees_the_apps_empty_message()
    {
        using var app = new FormsSession();
        Assert.Contains("== page: Claim \"", app.LogIn("เคลม", "malee", "Malee@2024", "246810"));
        Assert.Contains("ไม่พบข้อมูลเคลมของท่าน", app.Run("tap ประวัติเคลมค่ารักษาพยาบาล"));
        Assert.Contains("== page: Claim \"", app.Run("answer OK"));
        Assert.Contains("ไม่พบข้อมูลเคลมของท่าน", app.Run("tap ประวัติเคลมค่าชดเชย"));
        Assert.Contains("== page: Claim \"", app.Run("answer OK"));
    }
}
