// Stand-in for the insurer's payment services and its payment gateway pages: amounts due, pay options, orders, their settlement.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        JsonObject Order(JsonNode b) { var v = Strs(b).ToHashSet(); return Arr(Db["orders"]).FirstOrDefault(o => v.Contains(S(o, "ORDER_REF")) || v.Contains(S(o, "token"))); }
        static object[] Lines(JsonObject p, string type) => new[] { "PPM", "PMI", "LNP", "LNA", "ADH" }.Select((k, i) => (k, i)).Where(t => (decimal)p["DUE"][t.k] != 0 && (type == null || t.k.StartsWith(type.Substring(0, 1))))
            .Select(t => t.k).Select(k => (object)new { COPS_ID = (long)p["POLICY_ID"] * 10 + Array.IndexOf(new[] { "PPM", "PMI", "LNP", "LNA", "ADH" }, k), AMOUNT_TYPE = k, AMOUNT = (double)p["DUE"][k], POL_YR = (int)p["POL_YR"], POL_LT = (int)p["POL_LT"], STATUS_CODE = S(p, "STATUS_CODE"), SUBSTATUS_CODE = S(p, "SUBSTATUS_CODE") }).ToArray();

        // Settles a paid order: the amounts leave what is due, the payment and its receipt are recorded, the next due date moves on.
        void Settle(JsonObject o)
        {
            if (S(o, "STATUS") == "S") return;
            o["STATUS"] = "S"; o["PAY_DT"] = DateTime.Now.ToString("s");
            var c = Customers.First(x => S(x, "NAME_ID") == S(o, "NAME_ID"));
            var p = Arr(c["policies"]).First(x => S(x, "POLICY_ID") == S(o, "POLICY_ID"));
            foreach (var l in Arr(o["LINES"])) p["DUE"][S(l, "AMOUNT_TYPE")] = Math.Max(0, (decimal)p["DUE"][S(l, "AMOUNT_TYPE")] - (decimal)l["AMOUNT"]);
            if (Arr(o["LINES"]).Any(l => S(l, "AMOUNT_TYPE") == "PPM"))
            {
                p["NXTDUE_DT"] = DateTime.Parse(S(p, "NXTDUE_DT")).AddYears(1).ToString("yyyy-MM-dd");
                p["POL_YR"] = (int)p["POL_YR"] + 1;
            }
            var no = "R" + S(o, "ORDER_REF").Substring(2);
            List(p, "PAYMENTS").Insert(0, new JsonObject { ["PAY_DT"] = DateTime.Today.ToString("yyyy-MM-dd"), ["AMOUNT"] = (decimal)o["AMOUNT"], ["POL_YR"] = (int)p["POL_YR"], ["POL_LT"] = (int)p["POL_LT"], ["CHANNEL"] = S(o, "PAY_OPTION"), ["RECEIPT_NO"] = no });
            List(c, "documents").Add(new JsonObject { ["DocumentNo"] = no, ["DocumentTitle"] = "ใบเสร็จรับเงินเบี้ยประกันภัย", ["DocumentType"] = "RECEIPT", ["DocumentDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["POLICY_ID"] = (long)p["POLICY_ID"] });
            List(c, "notifications").Add(new JsonObject { ["NOTI_ID"] = "N" + NewId(), ["NOTIFICATION_GROUP"] = "POLICY", ["NOTIFICATION_DT"] = DateTime.Now.ToString("s"), ["TITLE"] = "ชำระเงินสำเร็จ",
                ["MSG"] = $"ได้รับชำระเงินกรมธรรม์ {S(p, "POLICY")} จำนวน {Money(o["AMOUNT"])} บาท", ["ACTION_TYPE"] = "PAGE", ["ACTION_TITLE"] = "ดูใบเสร็จ", ["ACTION_URL"] = "DocElc", ["IMPORTANT_FLG"] = "N",
                ["READ_FLG"] = "N", ["FAVOURITE_FLG"] = "N", ["SAVE_FLG"] = "N", ["DELETE_FLG"] = "N" });
        }
        static string Html(string title, string body) => $"<html><head><meta charset='utf-8'><title>{title}</title></head><body><h3>{title}</h3>{body}</body></html>";

        void MapPayments()
        {
            G("GetDataPayment", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "CustomerToken") });
                var p = Pol(new JsonObject { ["p"] = V(b, "PolicyToken") }, c);
                var d = p["DUE"];
                return new { Payments = new[] { new { POLICY = S(p, "POLICY"), TITLE = S(p, "TITLE"), PLAN = S(p, "PL_CODE"), P_MODE = S(p, "P_MODE"), PAY_TYPE = V(b, "PaymentType"), CREDIT_CARD_FLG = "Y",
                    BC_PREMIUM = Money(p["PREMIUM"]), REGULAR_PREMIUM = Money(p["PREMIUM"]), T_PREMIUM = (decimal)d["PPM"] + (decimal)d["PMI"], INFSUMM = (decimal)p["SUMM"], LNP = (decimal)d["LNP"], LNA = (decimal)d["LNA"], PPM = (decimal)d["PPM"], PMI = (decimal)d["PMI"] } },
                    OnlinePayments = Lines(p, V(b, "PaymentType")), Discount = new { PREMDISCOUNT = 0.0, DISCOUNT = 0.0, RATEDISCOUNT = 0.0 } };
            });
            H("GetPayOption", b => Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" }, V_PAY_OPTION_Collection = Db["payOptions"] }));
            H("GetContractCompanyData", b => Hs(Db["contractCompanies"]));
            H("GetReference", b => { var p = PolAny(b); return Hs(new { REF1 = S(p, "POLICY"), REF2 = S(Owner(p), "NATIONAL_ID"), ProcessResult = new { Successed = true, ErrorMessage = "" } }); });
            H("ValidateAdhocPremium", b =>
            {
                var p = PolAny(b);
                decimal.TryParse(V(b, "Item3"), out var amount);
                decimal min = 1000, max = (decimal)p["PREMIUM"] * 5;
                var msg = S(p, "PRODUCT_TYPE") != "UL" ? "กรมธรรม์นี้ไม่สามารถชำระเบี้ยเพิ่มเติมได้" : amount < min || amount > max ? $"จำนวนเงินต้องอยู่ระหว่าง {Money(min)} - {Money(max)} บาท" : null;
                return J(new { status = true, textError = (string)null, output = new { MinAdhoc = Money(min), MaxAdhoc = Money(max), CurrentAdhoc = Money(p["DUE"]["ADH"]), CanPayAdhoc = msg == null ? "Y" : "N", AdhocFlg = msg == null ? "Y" : "N", Msg = msg } });
            });
            H("AddRefBefore", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "nameId") });
                var lines = Arr(b?["V_ONLINE_PAYMENT_Collection"]).ToList();
                var pol = lines.Select(l => (long?)l["COPS_ID"] / 10).FirstOrDefault() ?? 0;
                var p = Arr(c["policies"]).FirstOrDefault(x => (long)x["POLICY_ID"] == pol) ?? throw new ApiError("ไม่พบข้อมูลกรมธรรม์");
                if (!lines.Any()) return HsErr("ไม่พบรายการที่ต้องชำระ");
                var refNo = "OR" + NewId();
                var amount = lines.Sum(l => (decimal)l["AMOUNT"]);
                var o = new JsonObject { ["ORDER_REF"] = refNo, ["token"] = Guid.NewGuid().ToString("N"), ["NAME_ID"] = S(c, "NAME_ID"), ["POLICY_ID"] = (long)p["POLICY_ID"], ["AMOUNT"] = amount,
                    ["PAY_OPTION"] = V(b, "PAY_OPTION"), ["STATUS"] = "W", ["LINES"] = new JsonArray(lines.Select(l => (JsonNode)new JsonObject { ["AMOUNT_TYPE"] = S(l, "AMOUNT_TYPE"), ["AMOUNT"] = (decimal)l["AMOUNT"] }).ToArray()) };
                List(Db, "orders").Add(o);
                return Hs(new { ORDER_REF = refNo, token = S(o, "token"), qrcode = $"00020101021230570016A000000677010112{S(p, "POLICY")}{refNo}5303764540{amount:0.00}5802TH",
                    DeeplinkAndroid = $"mbank://payment?orderRef={refNo}&amount={amount:0.00}", DeeplinkIOS = $"mbank://payment?orderRef={refNo}&amount={amount:0.00}", AMOUNT = amount });
            });
            H("GetDataPolicyPayment", b =>
            {
                var o = Order(b) ?? throw new ApiError("ไม่พบรายการชำระเงิน");
                Settle(o);
                return Hs(new { AMOUNT_STR = Money(o["AMOUNT"]), ORDER_REF = S(o, "ORDER_REF"), ErrorMessage = "" });
            });
            H("checkPaymentTran", b =>
            {
                var o = Order(b);
                return o == null ? HsNo("ไม่พบรายการชำระเงิน") : HsOk(new { Success = S(o, "STATUS") == "S", SUCCESS_FLG = S(o, "STATUS") == "S" ? "Y" : "N", ORDER_REF = S(o, "ORDER_REF"), AMOUNT = (decimal)o["AMOUNT"] });
            });
            H("checkMBankPaymentTran", b =>
            {
                var o = Order(b) ?? throw new ApiError("ไม่พบรายการชำระเงิน");
                var st = V(b, "PROCESS_STATUS");
                if (st != null && st.StartsWith("S", StringComparison.OrdinalIgnoreCase)) Settle(o);
                var p = PolAny(new JsonObject { ["p"] = S(o, "POLICY_ID") });
                return J(new { status = true, textError = (string)null, output = new { orderRef = S(o, "ORDER_REF"), reference1 = S(p, "POLICY"), reference2 = S(Owner(p), "NATIONAL_ID"),
                    paymentAmount = (decimal)o["AMOUNT"], paymentStatus = S(o, "STATUS") == "S" ? "SUCCESS" : "PENDING", paymentDate = S(o, "PAY_DT") } });
            });
            H("InsertCreditCard", b =>
            {
                var o = Order(b) ?? throw new ApiError("ไม่พบรายการชำระเงิน");
                var name = V(b, "CARD_NAME") ?? V(b, "NAME_CUS");
                if (string.IsNullOrWhiteSpace(name)) return Hs(Done(false, "กรุณากรอกชื่อผู้ถือบัตร"));
                o["CREDIT_CARD_NAME"] = name;
                o["CREDIT_CARD_RECURRING"] = true;
                return Hs(Done());
            });

            // The payment gateway's pages, as the web view opens them.
            app.MapMethods("/svc.example/PaymentGatewayOnline/PaymentCenterOnline/index", new[] { "GET", "POST" }, async (HttpRequest r) =>
            {
                var token = r.HasFormContentType ? (string)(await r.ReadFormAsync())["token"] : (string)r.Query["token"];
                var o = Order(new JsonObject { ["t"] = token });
                return o == null ? Results.Content(Html("ไม่พบรายการ", ""), "text/html", null, 404)
                    : Results.Content(Html("ชำระเงิน " + Money(o["AMOUNT"]) + " บาท", $"<a href='/svc.example/PaymentGatewayOnline/Main/Success?orderRef={S(o, "ORDER_REF")}'>ชำระเงิน</a> <a href='/svc.example/PaymentGatewayOnline/Main/Cancel'>ยกเลิก</a>"), "text/html");
            });
            app.MapGet("/mba.example/HappyLifeSCB/Home/Index", (HttpRequest r) =>
            {
                var o = Order(new JsonObject { ["t"] = (string)r.Query["orderRef"] });
                return o == null ? Results.Content(Html("ไม่พบรายการ", ""), "text/html", null, 404)
                    : Results.Content(Html("ชำระเงิน " + Money(o["AMOUNT"]) + " บาท", $"<a href='/mba.example/HappyLifeSCB/SCB/SuccessScb?response=success&orderRef={S(o, "ORDER_REF")}'>ชำระเงิน</a>"), "text/html");
            });
            Func<HttpRequest, IResult> success = r => { var o = Order(new JsonObject { ["t"] = (string)r.Query["orderRef"] }); if (o != null) lock (Db) Settle(o); return Results.Content(Html(o == null ? "ไม่พบรายการ" : "ชำระเงินสำเร็จ", ""), "text/html"); };
            app.MapGet("/svc.example/PaymentGatewayOnline/Main/Success", success);
            app.MapGet("/mba.example/HappyLifeSCB/SCB/SuccessScb", success);
        }
    }
}
