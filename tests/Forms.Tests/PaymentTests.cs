// Premiums due, payment pages, paying by card, bank, Thai QR and mobile banking, and unit-linked fund allocation, from the payment tile.
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class PaymentTests
{
    const string Tile = "ชำระเงิน/ใบแจ้งเตือนชำระเบี้ย";
    static readonly HttpClient Http = new HttpClient();

    /// <summary>The server's payment list for a customer: each policy with what it owes.</summary>
    static async Task<JsonObject[]> Policies(string nameId = "1000012345")
    {
        var r = await Http.PostAsync(FormsSession.Url + "/mba.example/HappylifeFSAPI/lornevia/GetCustomerPaymentListAll", new StringContent("{\"userID\":\"" + nameId + "\"}", Encoding.UTF8, "application/json"));
        return JsonNode.Parse(await r.Content.ReadAsStringAsync())["output"].AsArray().Select(p => p.AsObject()).ToArray();
    }

    static async Task<decimal> Owed(string policy) => (decimal)(await Policies()).First(p => (string)p["CUSTOMER_POLICY_DATA"]["POLICY"] == policy)["V_PAYMENT_LIST_Collection"]["TOTAL"];

    static string Pay(FormsSession app, string row, string option) => app.Run("tap tabIPayment", "tap " + row, "tap SelectBankPay", "tap " + option, "tap SelectBankPay");

    [Fact]
    public async Task Premiums_due_list_the_customers_policies_with_their_premium_and_due_date()
    {
        using var app = new FormsSession();
        var due = (await Policies()).Where(p => (decimal)p["V_PAYMENT_LIST_Collection"]["TOTAL"] > 0).ToList();

        Assert.Contains($"รายการที่รอชำระเบี้ย ({due.Count} กรมธรรม์)", app.LogIn(Tile));
        var list = app.Run("tap tabIPayment");
        foreach (var p in due)
        {
            Assert.Contains("กรมธรรม์เลขที่ " + p["CUSTOMER_POLICY_DATA"]["POLICY"], list);
            Assert.Contains($"เบี้ยประกันต่องวด : {(decimal)p["CUSTOMER_POLICY_DATA"]["PREMIUM"]:#,##0}", list);
            Assert.Contains("สถานะ : " + p["V_PAYMENT_LIST_Collection"]["DESCRIPTION"], list);
        }
        var adhoc = app.Run("back", "tap tabATUPayment");
        Assert.Contains("กรมธรรม์เลขที่ U7654321", adhoc);
        Assert.DoesNotContain("กรมธรรม์เลขที่ T1234567", adhoc);

        var link = Regex.Match(app.Run("open https://links.example/outstanding"), @"browser \(External\): (\S+)").Groups[1].Value;
        var page = await Http.GetStringAsync(link);
        Assert.Contains("T1234567 แฮปปี้ ไลฟ์ 20/10: 24,500.00 บาท", page);
    }

    [Fact]
    public void A_unit_linked_payment_page_adds_the_top_up_to_the_premium()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        var page = app.Run("tap tabATUPayment", "tap ชำระเบี้ย");
        Assert.Contains("#LbPolicyID \"กรมธรรม์เลขที่ U7654321\"", page);
        Assert.Contains("#LbRP \"60,000 บาท\"", page);
        Assert.Contains("#LbSumAll \"70,000\"", app.Run("type Entry1 10000"));
        Assert.Contains("#LbSumAll \"60,000\"", app.Run("type Entry1 0"));
        Assert.Contains("page: InsurancePaymentUNLDetail", app.Run("tap Image1"));
    }

    [Fact]
    public void A_loan_repayment_adds_up_what_the_customer_chooses_to_repay()
    {
        using var app = new FormsSession();
        app.LogIn(Tile, "suda", "Suda#5678", "246802");

        var loan = app.Run("tap tabIPayment", "tap ชำระเงินกู้");
        Assert.Contains("page: InsurancePaydayloan", loan);
        Assert.Contains("\"30,000\"", loan);
        Assert.Contains("\"1,650\"", loan);
        Assert.Contains("\"31,650\"", loan);
        Assert.Contains("\"11,650\"", app.Run("type Entry 10000", "type Entry[1] 1650"));
        Assert.Contains("page: InsurancePaydayloanPlaymentDetail", app.Run("tap BlueIicon"));
    }

    [Fact]
    public async Task Paying_by_card_on_the_gateway_page_settles_the_premium()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        Assert.Contains("page: BankPay", Pay(app, "ชำระเบี้ย[2]", "KP"));
        var done = app.Run("browse https://svc.example/PaymentGatewayOnline/Main/Success");
        Assert.Contains("page: PaySuccess", done);
        Assert.Contains("จำนวนเงิน 18,900 บาท", done);
        Assert.Equal(0, await Owed("H5550001"));
    }

    [Fact]
    public async Task The_card_form_needs_every_field_and_then_registers_the_card()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        Assert.Contains("page: PayMentFrom", app.Run("tap tabIPayment", "tap ชำระเบี้ย", "tap SelectBankPay", "tap RECURRING"));
        Assert.Contains("กรุณากรอกหมายเลขบัตรให้ถูกต้อง", app.Run("tap btnSubmit"));
        var insured = app.Run("answer ตกลง", "pick pickRelation ผู้เอาประกัน");
        Assert.Contains("#entryFullNameTH", insured);
        Assert.DoesNotContain("#entryOther", insured);
        app.Run("tap CheckType1", "pick pickTypeCradits Visa", "pick pickContractBank 1", "type entryNum1 4111", "type entryNum2 1111", "type entryNum3 1111",
            "type entryNum4 1111", "type entryCardName SOMCHAI JAIDEE", "pick pickMouth 11", "pick pickYear 3", "type entryFullNameTH สมชาย ใจดี", "type entryFullNameEN SOMCHAI JAIDEE",
            "tap LbShowCondition", "tap GdSubmitClick");
        var done = app.Run("tap btnSubmit");
        Assert.Contains("page: InsertCreditSuccess", done);
        Assert.Contains("ขอชำระเบี้ยประกันของกรมธรรม์เลขที่ T1234567", done);
        Assert.Equal("ลงทะเบียนหักบัญชีบัตรเครดิต XXXX-XXXX-XXXX-1111 แล้ว", (string)(await Policies())[0]["V_PAYMENT_LIST_Collection"]["V_CREDIT_PREMIUM_RESULT"]["processStatus"]);
    }

    [Fact]
    public async Task Paying_by_Thai_QR_and_by_bank_ends_on_the_success_page()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        var qr = Regex.Match(Pay(app, "ชำระเบี้ย", "TQ"), "#ImageQR \"QR code: (\\S+)\"").Groups[1].Value;
        Assert.Contains("ชำระเงินสำเร็จ", await Http.GetStringAsync(qr));
        Assert.Contains("จำนวนเงิน 24,500 บาท", app.Run("wait 11"));
        Assert.Equal(0, await Owed("T1234567"));

        var bank = app.Run("tap SelectBankPay", "tap ชำระเบี้ย[1]", "tap SelectBankPay", "tap BA", "tap SelectBankPay");
        Assert.Contains("/mba.example/HappyLifeSCB/Home/Index?PolicyId=501003&PAY_OPTION=BA&amount=18900", bank);
        Assert.Contains("page: PaySuccess", app.Run("browse https://mba.example/HappyLifeSCB/SCB/SuccessScb?response=success"));
        Assert.Equal(0, await Owed("H5550001"));
    }

    [Fact]
    public async Task A_Thai_QR_page_left_before_it_is_paid_stops_checking_the_payment()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        var qr = Regex.Match(Pay(app, "ชำระเบี้ย", "TQ"), "#ImageQR \"QR code: (\\S+)\"").Groups[1].Value;
        app.Run("back");
        Assert.Contains("ชำระเงินสำเร็จ", await Http.GetStringAsync(qr));
        Assert.DoesNotContain("PaySuccess", app.Run("wait 11"));
    }

    [Fact]
    public async Task A_cancelled_bank_payment_ends_on_the_sorry_page_and_the_premium_stays_due()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        Pay(app, "ชำระเบี้ย", "BA");
        Assert.Contains("SORRY", app.Run("browse https://mba.example/HappyLifeSCB/SCB/SuccessScb?response=cancel"));
        Assert.Equal(24500, await Owed("T1234567"));
    }

    [Fact]
    public async Task Mobile_banking_returns_through_the_app_link_to_the_success_page()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        var order = Regex.Match(Pay(app, "ชำระเบี้ย", "BM"), @"\[phone\] open: \S+orderRef=(OR\d+)").Groups[1].Value;
        var done = app.Run($"open https://links.example/payment/bay/{order}?processingStatus=SUCCESS&transactionReference=KMA1");
        Assert.Contains("page: PaySuccess", done);
        Assert.Contains("จำนวนเงิน 24,500 บาท", done);
        Assert.Equal(0, await Owed("T1234567"));
    }

    [Fact]
    public async Task A_new_fund_allocation_must_total_100_percent_goes_on_to_payment_and_holds_for_the_next_one()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        var rp = app.Run("tap tabATUPayment", "tap ชำระเบี้ย", "type Entry1 10000", "tap CheckRole", "tap SelectBankPay");
        Assert.Contains("#Entry1 \"60\"", rp);
        Assert.Contains("#Entry2 \"40\"", rp);
        Assert.Contains("ต้องเท่ากับร้อยละ 100", app.Run("pick fundDataList 3", "type Entry1 50", "type Entry2 30", "tap NextButton"));
        Assert.Contains("page: FundAllocationATU", app.Run("answer OK", "type Entry3 20", "tap NextButton"));
        var summary = app.Run("pick fundDataList 4", "type Entry1 50", "type Entry3 10", "tap NextButton");
        Assert.Contains("page: FundAllocationSummary", summary);
        Assert.Contains("#ProRP3 \"20 %\"", summary);
        Assert.Contains("#FundATU3 \"HL-MM", summary);
        Assert.Contains("#ProATU3 \"10 %\"", summary);

        Assert.Contains("page: SelectPayment", app.Run("tap NextButton"));
        var order = Regex.Match(app.Run("tap BM", "tap SelectBankPay"), @"orderRef=(OR\d+)").Groups[1].Value;
        Assert.Contains("จำนวนเงิน 70,000 บาท", app.Run($"open https://links.example/payment/bay/{order}?processingStatus=SUCCESS&transactionReference=KMA1"));
        Assert.Equal(0, await Owed("U7654321"));
        if (app.Run("tap SelectBankPay", "tap MenuHome").Contains("popup: PopupEvent")) app.Run("tap ImageClose");
        var next = app.Run("tap " + Tile, "tap tabATUPayment", "tap ชำระเบี้ย", "type Entry1 10000", "tap CheckRole", "tap SelectBankPay");
        Assert.Contains("page: FundAllocationATU", next);
        Assert.Contains("#fundName3 \"HL-MM", next);
        Assert.Contains("#Entry3 \"10\"", next);
    }

    [Fact]
    public void A_monthly_policy_on_premium_holiday_asks_for_consent_and_has_a_regular_top_up()
    {
        using var app = new FormsSession();
        app.LogIn(Tile);

        var page = app.Run("tap tabATUPayment", "tap ชำระเบี้ย[1]");
        Assert.Contains("กรมธรรม์เลขที่ U8880001", page);
        Assert.Contains("#LbRP \"5,000 บาท\"", page);
        Assert.Contains("#LbRTU \"1,000 บาท\"", page);
        Assert.Contains("#CheckRole2", page);
        Assert.Contains("กรุณายินยอมรับทราบเงื่อนไขการขอกลับมาชำระเบี้ยประกันภัย", app.Run("tap CheckRole", "tap SelectBankPay"));
        Assert.Contains("page: FundAllocationRP", app.Run("answer OK", "tap CheckRole2", "tap SelectBankPay"));
        Assert.Contains("page: FundAllocationRTU", app.Run("tap NextButton"));
        // The regular allocation copied into the top-up and changed there stays as it was.
        Assert.Contains("#ProRP1 \"50 %\"", app.Run("tap RegularButton", "answer ยืนยืน", "type Entry1 30", "type Entry2 70", "tap NextButton"));
    }
}
