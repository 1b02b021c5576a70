// Stand-in for the insurer's payment services and its payment gateway pages: amounts due, pay options, orders, their settlement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        JsonObject Order(JsonNode b) { var v = Strs(b).ToHashSet(); return Arr(Db["orders"]).FirstOrDefault(o => v.Contains(S(o, "ORDER_REF")) || v.Contains(S(o, "token"))); }
        static readonly string[] Kinds = { "PPM", "PMI", "LNP", "LNA", "ADH" };
        static object[] Lines(JsonObject p, string type) => Kinds.Where(k => type == "P" && k == "ADH" ? S(p, "PRODUCT_TYPE") == "UNL" : (decimal)p["DUE"][k] != 0 && (type == null || k.StartsWith(type.Substring(0, 1))))
            .OrderBy(k => k != "ADH").Select(k => (object)new { COPS_ID = (long)p["POLICY_ID"] * 10 + Array.IndexOf(Kinds, k), AMOUNT_TYPE = k, AMOUNT = (decimal)p["DUE"][k], POL_YR = (int)p["POL_YR"], POL_LT = (int)p["POL_LT"], STATUS_CODE = S(p, "STATUS_CODE"), SUBSTATUS_CODE = S(p, "SUBSTATUS_CODE") }).ToArray();

        // Settles a paid order: the amounts leave what is due, the payment and its receipt are recorded, the next due date moves on.
        void Settle(JsonObject o)
        {
            if (S(o, "STATUS") == "S") return;
            o["STATUS"] = "S"; o["PAY_DT"] = DateTime.Now.ToString("s");
            var c = Customers.First(x => S(x, "NAME_ID") == S(o, "NAME_ID"));
            var p = Arr(c["policies"]).First(x => S(x, "POLICY_ID") == S(o, "POLICY_ID"));
            foreach (var l in Arr(o["LINES"])) p["DUE"][S(l, "AMOUNT_TYPE")] = decimal.Parse(Math.Max(0, (decimal)p["DUE"][S(l, "AMOUNT_TYPE")] - (decimal)l["AMOUNT"]).ToString("0.##"));
            if (o["ALLOCATION"] is JsonObject a) foreach (var (k, v) in a) (p["ALLOCATION"] ??= new JsonObject())[k] = v.DeepClone();
            var no = "R" + S(o, "ORDER_REF").Substring(2);
            List(p, "PAYMENTS").Insert(0, new JsonObject { ["PAY_DT"] = DateTime.Today.ToString("yyyy-MM-dd"), ["AMOUNT"] = (decimal)o["AMOUNT"], ["POL_YR"] = (int)p["POL_YR"], ["POL_LT"] = (int)p["POL_LT"],
                ["CHANNEL"] = S(Arr(Db["payOptions"]).FirstOrDefault(x => S(x, "PAY_OPTION") == S(o, "PAY_OPTION")), "DESCRIPTION") ?? S(o, "PAY_OPTION"), ["RECEIPT_NO"] = no });
            if (Arr(o["LINES"]).Any(l => S(l, "AMOUNT_TYPE") == "PPM"))
            {
                int mode = int.Parse(S(p, "P_MODE")), lot = (int)p["POL_LT"] % mode + 1;
                p["NXTDUE_DT"] = DateTime.Parse(S(p, "NXTDUE_DT")).AddMonths(12 / mode).ToString("yyyy-MM-dd");
                p["POL_LT"] = lot;
                if (lot == 1) p["POL_YR"] = (int)p["POL_YR"] + 1;
            }
            List(c, "documents").Add(new JsonObject { ["DocumentNo"] = no, ["DocumentTitle"] = "ใบเสร็จรับเงินเบี้ยประกันภัย", ["DocumentType"] = "RECEIPT", ["DocumentDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["POLICY_ID"] = (long)p["POLICY_ID"] });
            List(c, "notifications").Add(new JsonObject { ["NOTI_ID"] = "N" + NewId(), ["NOTIFICATION_GROUP"] = "POLICY", ["NOTIFICATION_DT"] = DateTime.Now.ToString("s"), ["TITLE"] = "ชำระเงินสำเร็จ",
                ["MSG"] = $"ได้รับชำระเงินกรมธรรม์ {S(p, "POLICY")} จำนวน {Money(o["AMOUNT"])} บาท", ["ACTION_TYPE"] = "Url", ["ACTION_TITLE"] = "ดูใบเสร็จ",
                ["ACTION_URL"] = Self($"https://mba.example/HappylifeFSAPI/lornevia/ElectronicDocument?token={S(c, "NAME_ID")}:{no}"), ["IMPORTANT_FLG"] = "N",
                ["READ_FLG"] = "N", ["FAVOURITE_FLG"] = "N", ["SAVE_FLG"] = "N", ["DELETE_FLG"] = "N" });
        }
        // A Thai QR code as the app shows it: a PNG of the text the payer's bank reads, in base64.
        static string Qr(string text)
        {
            var m = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 240, 240);
            using var bmp = new SkiaSharp.SKBitmap(m.Width, m.Height);
            for (int y = 0; y < m.Height; y++) for (int x = 0; x < m.Width; x++) bmp.SetPixel(x, y, m[x, y] ? SkiaSharp.SKColors.Black : SkiaSharp.SKColors.White);
            return Convert.ToBase64String(bmp.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
        }
        static string Html(string title, string body) => $"<html><head><meta charset='utf-8'><title>{title}</title></head><body><h3>{title}</h3>{body}</body></html>";

        void MapPayments()
        {
            G("GetDataPayment", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "CustomerToken") });
                var p = Pol(new JsonObject { ["p"] = V(b, "PolicyToken") }, c);
                var d = p["DUE"];
                var rtu = (decimal?)p["RTU"] ?? 0;
                return new { Payments = new[] { new { POLICY = S(p, "POLICY"), TITLE = S(p, "TITLE"), PLAN = S(p, "PL_CODE"), P_MODE = S(p, "P_MODE"), PAY_TYPE = V(b, "PaymentType"), CREDIT_CARD_FLG = "Y",
                    BC_PREMIUM = S(p, "PRODUCT_TYPE") == "UNL" ? ((decimal)p["PREMIUM"] - rtu).ToString("#,##0") : null, REGULAR_PREMIUM = rtu > 0 ? rtu.ToString("#,##0") : null, T_PREMIUM = (decimal)d["PPM"] + (decimal)d["PMI"], INFSUMM = (decimal)p["SUMM"], LNP = (decimal)d["LNP"], LNA = (decimal)d["LNA"], PPM = (decimal)d["PPM"], PMI = (decimal)d["PMI"] } },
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
                var msg = S(p, "PRODUCT_TYPE") != "UNL" ? "กรมธรรม์นี้ไม่สามารถชำระเบี้ยเพิ่มเติมได้" : amount != 0 && amount < min || amount > max ? $"จำนวนเงินต้องอยู่ระหว่าง {Money(min)} - {Money(max)} บาท" : null;
                return J(new { status = true, textError = (string)null, output = new { MinAdhoc = Money(min), MaxAdhoc = Money(max), CurrentAdhoc = Money(p["DUE"]["ADH"]), CanPayAdhoc = msg == null ? "Y" : "N", AdhocFlg = msg == null ? "Y" : "N", Msg = msg } });
            });
            H("AddRefBefore", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "nameId") });
                var lines = Arr(b?["V_ONLINE_PAYMENT_Collection"]).Where(l => Kinds.Contains(V(l, "AMOUNT_TYPE"))).ToList();
                if (!lines.Any()) return HsErr("ไม่พบรายการที่ต้องชำระ");
                var p = Pol(new JsonObject { ["p"] = V(lines[0], "POLICY_ID") }, c);
                decimal Amount(JsonObject l) => decimal.TryParse(V(l, "AMOUNT"), out var a) ? a : 0;
                lines = lines.Where(l => Amount(l) != 0).ToList();
                var amount = lines.Sum(Amount);
                if (amount <= 0) return HsErr("จำนวนเงินไม่ถูกต้อง");
                string refNo = "OR" + NewId(), opt = V(b, "PAY_OPTION"), token = Guid.NewGuid().ToString("N"), pay = $"https://svc.example/PaymentGatewayOnline/Main/Success?orderRef={refNo}";
                var o = new JsonObject { ["ORDER_REF"] = refNo, ["token"] = token, ["NAME_ID"] = S(c, "NAME_ID"), ["POLICY_ID"] = (long)p["POLICY_ID"], ["AMOUNT"] = amount,
                    ["PAY_OPTION"] = opt, ["STATUS"] = "W", ["LINES"] = new JsonArray(lines.Select(l => (JsonNode)new JsonObject { ["AMOUNT_TYPE"] = V(l, "AMOUNT_TYPE"), ["AMOUNT"] = Amount(l) }).ToArray()),
                    // A new fund allocation asked with the payment (AFR_FLG), by premium type: it holds once the payment settles.
                    ["ALLOCATION"] = V(b, "AFR_FLG") != "Y" ? null : new JsonObject(Arr(b["UL_Premium_Collection"]).Where(u => u["PREMIUM_FUND"] is JsonArray).Select(u => KeyValuePair.Create(V(u, "PREMIUM_TYPE"),
                        (JsonNode)new JsonArray(Arr(u["PREMIUM_FUND"]).Select(f => (JsonNode)new JsonObject { ["FUND_CODE"] = S(FundInfo(V(f, "FUND_CODE")), "FUND_CODE"), ["ALLOCATION"] = double.Parse(V(f, "RQ_PROPORTION")) }).ToArray())))) };
                List(Db, "orders").Add(o);
                // Mobile banking opens the bank's own page for the order; Thai QR carries the address the payer's bank opens.
                if (V(b, "MOBILE_PLATFORM") != null) token = Self($"https://mba.example/HappyLifeSCB/Home/Index?orderRef={refNo}");
                return Hs(new { ORDER_REF = refNo, token, qrcode = Qr(Self(pay)),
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
                var st = V(b, "PROCESS_STATUS")?.ToUpper();
                if (st != null && st.StartsWith("S")) Settle(o);
                else if (st != null && S(o, "STATUS") == "W") o["STATUS"] = st.StartsWith("C") ? "C" : "F";
                var p = PolAny(new JsonObject { ["p"] = S(o, "POLICY_ID") });
                return J(new { status = true, textError = (string)null, output = new { orderRef = S(o, "ORDER_REF"), reference1 = S(p, "POLICY"), reference2 = S(Owner(p), "NATIONAL_ID"),
                    paymentAmount = (decimal)o["AMOUNT"], paymentStatus = S(o, "STATUS") switch { "S" => "SUCCESS", "C" => "CANCELLED", "F" => "FAILED", _ => "IN_PROGRESS" }, paymentDate = S(o, "PAY_DT") } });
            });
            H("InsertCreditCard", b =>
            {
                var o = Order(b) ?? throw new ApiError("ไม่พบรายการชำระเงิน");
                var d = b?["CREDIT_CARD_DATA"];
                string no = V(d, "CARD_NO")?.Replace(" ", "").Replace("-", ""), name = V(d, "CARD_NAME");
                var msg = string.IsNullOrWhiteSpace(name) ? "กรุณากรอกชื่อผู้ถือบัตร" : no == null || no.Length != 16 || !no.All(char.IsDigit) ? "หมายเลขบัตรเครดิตไม่ถูกต้อง"
                    : !Arr(Db["contractCompanies"]).Any(x => S(x, "CREDITCARD_FINANCE_CODE") == V(d, "FIN_CODE")) ? "กรุณาเลือกธนาคารผู้ออกบัตร"
                    : !int.TryParse(V(d, "EXPIRE_Y4"), out var y) || y < 2000 || !int.TryParse(V(d, "EXPIRE_MM"), out var m) || new DateTime(y, Math.Clamp(m, 1, 12), 1).AddMonths(1) <= DateTime.Today ? "บัตรเครดิตหมดอายุ" : null;
                if (msg != null) return HsErr(msg);
                var p = PolAny(new JsonObject { ["p"] = S(o, "POLICY_ID") });
                o["CREDIT_CARD"] = new JsonObject { ["CARD_NO"] = "XXXX-XXXX-XXXX-" + no[^4..], ["CARD_TYPE"] = V(d, "CARD_TYPE"), ["FIN_CODE"] = V(d, "FIN_CODE"), ["CARD_NAME"] = name };
                p["CREDIT_CARD"] = new JsonObject { ["processStatus"] = $"ลงทะเบียนหักบัญชีบัตรเครดิต {o["CREDIT_CARD"]["CARD_NO"]} แล้ว", ["reason"] = null };
                return Hs(true);
            });

            // The payment gateway's pages, as the web view opens them.
            app.MapMethods("/svc.example/PaymentGatewayOnline/PaymentCenterOnline/index", new[] { "GET", "POST" }, async (HttpRequest r) =>
            {
                var token = r.HasFormContentType ? (string)(await r.ReadFormAsync())["token"] : (string)r.Query["token"];
                var o = Order(new JsonObject { ["t"] = token });
                return o == null ? Results.Content(Html("ไม่พบรายการ", ""), "text/html", null, 404)
                    : Results.Content(Html("ชำระเงิน " + Money(o["AMOUNT"]) + " บาท", $"<a href='/svc.example/PaymentGatewayOnline/Main/Success?orderRef={S(o, "ORDER_REF")}'>ชำระเงิน</a> <a href='/svc.example/PaymentGatewayOnline/Main/Cancel'>ยกเลิก</a>"), "text/html");
            });
            // The outstanding balance page that the app opens in the browser: what each of the customer's policies still owes.
            app.MapGet("/mba.example/OutstandingBalance/Index", (HttpRequest r) =>
            {
                lock (Db)
                {
                    var c = Customers.FirstOrDefault(x => S(x, "LINK_TOKEN") == (string)r.Query["token"]);
                    decimal Owed(JsonObject p) => new[] { "PPM", "PMI", "LNP", "LNA" }.Sum(k => (decimal)p["DUE"][k]);
                    return c == null ? Results.Content(Html("ไม่พบข้อมูล", ""), "text/html", null, 404) : Results.Content(Html("ยอดค้างชำระ", string.Concat(Arr(c["policies"]).Where(p => Owed(p) > 0)
                        .Select(p => $"<p>{S(p, "POLICY")} {S(p, "TITLE")}: {Money(Owed(p))} บาท</p>"))), "text/html");
                }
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
