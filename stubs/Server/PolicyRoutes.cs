// Stand-in for the insurer's policy services: policies, details, benefits, premiums due and payments, unit-linked funds, e-loan/e-withdraw.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        JsonObject PolAny(JsonNode b)
        {
            var vals = Strs(b).ToHashSet();
            return Customers.SelectMany(c => Arr(c["policies"])).FirstOrDefault(p => vals.Contains(S(p, "POLICY_ID")) || vals.Contains(S(p, "POLICY"))) ?? throw new ApiError("ไม่พบข้อมูลกรมธรรม์");
        }
        JsonObject Owner(JsonObject p) => Customers.First(c => Arr(c["policies"]).Contains(p));
        static bool Due(JsonObject p) => p["DUE"].AsObject().Any(x => (decimal)x.Value != 0);
        static bool CanLoan(JsonObject p) => S(p, "E_LOAN_FLG") == "Y" && (decimal)p["CV"] * 0.9m > (decimal)p["LOAN"];
        static bool CanWithdraw(JsonObject p) => S(p, "E_WITHDRAW_FLG") == "Y" && (decimal)p["DEPOSIT"] > 0;

        static object Core(JsonObject p) => new
        {
            POLICY_ID = (long)p["POLICY_ID"], POLICY = S(p, "POLICY"), TITLE = S(p, "TITLE"), PLAN_TITLE = S(p, "TITLE"), PL_CODE = S(p, "PL_CODE"), PL_BLOCK = S(p, "PL_BLOCK"), PRODUCT_TYPE = S(p, "PRODUCT_TYPE"),
            STATUS = S(p, "STATUS"), STATUS_CODE = S(p, "STATUS_CODE"), SUBSTATUS_CODE = S(p, "SUBSTATUS_CODE"), SUMM = (decimal)p["SUMM"], PREMIUM = (decimal)p["PREMIUM"], P_MODE = S(p, "P_MODE_DESC"),
            ISU_DT = S(p, "ISU_DT"), ISU_DT_STR = ThaiDate(S(p, "ISU_DT")), MAT_DT = S(p, "MAT_DT"), MAT_DT_STR = ThaiDate(S(p, "MAT_DT")), NXTDUE_DT = S(p, "NXTDUE_DT"), NXTDUE_DT_STR = ThaiDate(S(p, "NXTDUE_DT")),
            PAY_TERM = (int)p["PAY_TERM"], ASS_TERM = (int)p["ASS_TERM"], PAY_PREMIUM_FLG = S(p, "PAY_PREMIUM_FLG")
        };
        static object Dues(JsonObject p) => new
        {
            PPM = (decimal)p["DUE"]["PPM"], PMI = (decimal)p["DUE"]["PMI"], LNP = (decimal)p["DUE"]["LNP"], LNA = (decimal)p["DUE"]["LNA"], ADH = (decimal)p["DUE"]["ADH"],
            TOTAL = new[] { "PPM", "PMI", "LNP", "LNA" }.Sum(k => (decimal)p["DUE"][k]), P_MODE_DESC = S(p, "P_MODE_DESC"), POL_YR = (int)p["POL_YR"], POL_LT = (int)p["POL_LT"],
            ISU_DT = ThaiDate(S(p, "NXTDUE_DT")), DESCRIPTION = $"เบี้ยปีที่ {p["POL_YR"]} งวดที่ {p["POL_LT"]} ครบกำหนด {ThaiDate(S(p, "NXTDUE_DT"))}", PREMIUM_NOTIC_TOKEN = S(p, "POLICY_ID"), NXTDUE_DT_STR = ThaiDate(S(p, "NXTDUE_DT")),
            V_CREDIT_PREMIUM_RESULT = p["CREDIT_CARD"]?.DeepClone()
        };
        object PolicyItem(JsonObject p) => new
        {
            CUSTOMER_POLICY_DATA = Core(p), V_PAYMENT_LIST_Collection = Dues(p), E_LOAN_FLG = CanLoan(p) ? "Y" : "N", E_LOAN_VERIFICATION_ID = CanLoan(p) ? "EL" + S(p, "POLICY_ID") : null,
            E_WITHDRAW_FLG = CanWithdraw(p) ? "Y" : "N", E_WITHDRAW_VERIFICATION_ID = CanWithdraw(p) ? "EW" + S(p, "POLICY_ID") : null
        };
        string Benefit(JsonObject p, string group) => string.Join("\n", Arr(p["BENEFITS"]).Where(x => S(x, "GROUP") == group).Select(x => $"{S(x, "TITLE")}: {S(x, "DETAIL")} ({Money(x["AMOUNT"])} บาท)"));
        object Detail(JsonObject p)
        {
            var r = new JsonObject { ["ProcessResult"] = new JsonObject { ["Successed"] = true, ["ErrorMessage"] = "" } };
            foreach (var kv in JsonSerializerNode(Core(p)).AsObject()) r[kv.Key] = kv.Value?.DeepClone();
            foreach (var g in new[] { "DEATH", "MATURITY", "DEVIDEND", "PENSION", "BNS", "PE_RIDER" })
            {
                var t = Benefit(p, g);
                r[g + "_DETAIL"] = t; r[g + "_DETAIL_ALL"] = new JsonArray(t.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(x => (JsonNode)x).ToArray()); r[g + "_DETAIL_POPUP"] = t == "" ? "" : "Y";
            }
            r["SPECIAL_BONUS_DETAIL"] = ""; r["PAR_DETAIL_ALL"] = new JsonArray(); r["STR_SUMM_DTL"] = Money(p["SUMM"]) + " บาท"; r["DISPLAY_HL"] = "Y"; r["RDPLAN_ID"] = S(p, "PL_CODE"); r["PL_CODE2"] = S(p, "PL_CODE2");
            r["SUMM"] = Money(p["SUMM"]); r["PREMIUM"] = Money(p["PREMIUM"]); r["CV"] = Money(p["CV"]); r["LOAN"] = Money(p["LOAN"]); r["DEBT"] = Money(p["DEBT"]); r["DEPOSIT"] = Money(p["DEPOSIT"]);
            r["MAX_PAY_YR"] = S(p, "MAX_PAY_YR"); r["NEW_POL_YR"] = S(p, "POL_YR"); r["PAY_BENFEIT_OPTION"] = S(p, "PAY_BENFEIT_OPTION"); r["InsuranceUNLUnPay_FLG"] = S(p, "PRODUCT_TYPE") == "UNL" && Due(p) ? "Y" : "N";
            r["AGENT_DETAIL"] = p["AGENT"]?.DeepClone();
            r["Docs_Eloan"] = new JsonObject { ["isvalid"] = CanLoan(p), ["verificationId"] = CanLoan(p) ? "EL" + S(p, "POLICY_ID") : null };
            r["Docs_Ewithdraw"] = new JsonObject { ["isvalid"] = CanWithdraw(p), ["verificationId"] = CanWithdraw(p) ? "EW" + S(p, "POLICY_ID") : null };
            r["V_PAYMENT_LIST_Collection"] = JsonSerializerNode(Dues(p));
            return r;
        }
        static object Rider(JsonObject r) => new { RDPLAN_ID = S(r, "RDPLAN_ID"), PLAN_TITLE = S(r, "PLAN_TITLE"), SUMM = (decimal)r["SUMM"], STR_SUMM_DTL = Money(r["SUMM"]) + " บาท", DISPLAY_HL = S(r, "DISPLAY_HL") };
        static JsonNode JsonSerializerNode(object o) => System.Text.Json.JsonSerializer.SerializeToNode(o, Opt);
        object Coverage(JsonObject c, Func<JsonObject, bool> which)
        {
            var pols = Arr(c["policies"]).Where(which).ToList();
            object Group(string g) { var l = pols.SelectMany(p => Arr(p["COVERAGES"]).Where(x => S(x, "COV_GROUP") == g).Select(x => (p, x))).ToList();
                return new { GROUP_NAME = S(Db["coverageGroups"], g), COV_GROUP = g, SUM_BENEFIT = l.Sum(y => (decimal)y.x["BENEFIT"]), SUM_BENEFIT_DISPLAY = Money(l.Sum(y => (decimal)y.x["BENEFIT"])) + " บาท",
                    POLICY_LIST_LEFT_HEADER = "กรมธรรม์", POLICY_LIST_LEFT_RIGHT_HEADER = "ผลประโยชน์", POLICY_DETAIL_METHOD = g is "LIFE_GROUP" or "PENSION_GROUP" ? "PolicyDetail" : "RiderDocument",
                    POLICY_LIST = l.Select((y, i) => new { TITLE = S(y.p, "TITLE"), POLICY_NO = S(y.p, "POLICY"), POLICY_ID = (long)y.p["POLICY_ID"], BENEFIT = (decimal)y.x["BENEFIT"], BENEFIT_DISPLAY = Money(y.x["BENEFIT"]) + " บาท", SEQ = i + 1 }) }; }
            return new { POLICY = pols.Count == 1 ? S(pols[0], "POLICY") : null, TITLE = pols.Count == 1 ? S(pols[0], "TITLE") : null, LIFE_GROUP = Group("LIFE_GROUP"), PENSION_GROUP = Group("PENSION_GROUP"), CI_GROUP = Group("CI_GROUP"),
                TPD_GROUP = Group("TPD_GROUP"), IPD_GROUP = Group("IPD_GROUP"), DAILY_HOSPITAL_CASH_GROUP = Group("DAILY_HOSPITAL_CASH_GROUP") };
        }
        JsonObject FundInfo(string code) => Arr(Db["funds"]).FirstOrDefault(f => S(f, "FUND_CODE") == code) ?? throw new ApiError("ไม่พบกองทุน " + code);
        JsonObject FundOut(JsonObject f) { var o = f.DeepClone().AsObject(); o["FACT_SHEET"] = Self(S(f, "FACT_SHEET")); return o; }
        JsonObject Fund(JsonObject f)
        {
            var o = FundOut(FundInfo(S(f, "FUND_CODE")));
            o["PROPORTION"] = (double)f["ALLOCATION"]; o["UNIT"] = (decimal)f["UNITS"]; o["NAV_DT"] = ThaiDate(S(f, "NAV_DT"));
            o["FUND_VALUE"] = Math.Round((decimal)f["UNITS"] * (decimal)o["NAV"], 2);
            return o;
        }

        void MapPolicies()
        {
            G("GetDataPolicy", b => { var c = Token(b); return Arr(c["policies"]).Any() ? Arr(c["policies"]).Select(PolicyItem) : throw new ApiError("ไม่พบข้อมูลกรมธรรม์"); });
            G("GetDataPolicyDetail", b => { var c = Cust(new JsonObject { ["t"] = V(b, "CustomerToken") }); return Detail(Pol(new JsonObject { ["p"] = V(b, "PolicyToken") }, c)); });
            G("GetDataPolicyBenefitCoverage", b => Coverage(Token(b), p => true));
            G("GetDataPolicyBenefitCoverageByPolicy", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "CustomerToken") });
                var p = Pol(new JsonObject { ["p"] = V(b, "Token") }, c);
                return Coverage(c, x => x == p);
            });
            G("GetDataLifeDocument", b =>
            {
                var p = Pol(new JsonObject { ["p"] = V(b, "Token") }, Cust(new JsonObject { ["t"] = V(b, "CustomerToken") }));
                return new[] { new { DocumentToken = "LIFE-" + S(p, "POLICY_ID"), FileName = $"สัญญากรมธรรม์ {S(p, "POLICY")}.pdf" } };
            });
            G("GetDataRiderDocument", b =>
            {
                var p = Pol(new JsonObject { ["p"] = V(b, "PolicyToken") }, Cust(new JsonObject { ["t"] = V(b, "CustomerToken") }));
                var g = V(b, "CoverageGroup");
                return Arr(p["COVERAGES"]).Where(x => S(x, "COV_GROUP") == g).Select(x => new { DocumentToken = $"RIDER-{S(p, "POLICY_ID")}-{g}", FileName = $"{S(x, "GROUP_NAME")} {S(p, "POLICY")}.pdf" });
            });
            G("DownloadLifeDocument", b =>
            {
                var t = (V(b, "Token") ?? "").Split('-');
                var p = t.Length > 1 ? PolAny(new JsonObject { ["p"] = t[1] }) : throw new ApiError("ไม่พบเอกสาร");
                return new { FileName = $"{t[0]}-{S(p, "POLICY")}.pdf", ContentType = "application/pdf", FileData = Pdf($"{S(p, "TITLE")} {S(p, "POLICY")}", t.Length > 2 ? t[2] : "Policy contract") };
            });

            H("GetCustomerPolicy", b => Hs(new { CUSTOMER_POLICY_DATA = Arr(Cust(b)["policies"]).Select(Core), ProcessResult = new { Successed = true, ErrorMessage = "" } }));
            H("GetPolicyDetail", b => Hs(Detail(Pol(b, Cust(b)))));
            H("GetDataPolBenefitByPolicyId", b =>
            {
                var p = PolAny(b);
                return Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" }, DATA_POL_BENEFIT_BY_POLICY_ID = Arr(p["RIDERS"]).Any() ? Arr(p["RIDERS"]).Select(Rider) : null });
            });
            H("GetDataRiderBenefitByNameId", b =>
            {
                var health = new[] { "IPD_GROUP", "DAILY_HOSPITAL_CASH_GROUP", "CI_GROUP", "TPD_GROUP" };
                var l = Arr(Cust(b)["policies"]).SelectMany(p => Arr(p["COVERAGES"]).Where(x => health.Contains(S(x, "COV_GROUP"))).Select(x => (p, x))).ToList();
                object Row(string g, decimal sum, string desc) => new { GROUP_BENEFIT = g, SUMM_BENEFIT = sum.ToString(), DESC_GROUP_BENEFIT = desc, STR_SUMM_BENEFIT = Money(sum) + " บาท" };
                return Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" },
                    DATA_RIDER_BENEFIT_HEALTH_GROUPING_Coll = l.GroupBy(y => S(y.x, "COV_GROUP")).Select(g => new { GROUP_BENEFIT = g.Select(y => Row(g.Key, (decimal)y.x["BENEFIT"], $"{S(y.p, "TITLE")} ({S(y.p, "POLICY")})"))
                        .Prepend(Row(g.Key, g.Sum(y => (decimal)y.x["BENEFIT"]), S(Db["coverageGroups"], g.Key))) }),
                    DATA_RIDER_BENEFIT_ARRAY = Arr(Cust(b)["policies"]).SelectMany(p => Arr(p["RIDERS"])).Select(Rider) });
            });

            Func<JsonNode, IResult> payList = b =>
            {
                var c = Cust(b);
                return J(new { status = true, output = Arr(c["policies"]).Select(PolicyItem), textError = (string)null });
            };
            H("GetCustomerPaymentListAll", payList);
            H("GetCustomerPaymentListAll/UNL", b => J(new { status = true, output = Arr(Cust(b)["policies"]).Where(p => S(p, "PRODUCT_TYPE") == "UNL").Select(PolicyItem), textError = (string)null }));
            H("GetPaymentListAll", b => Hs(new { CUSTOMER_POLICY_DATA = Arr(Cust(b)["policies"]).Select(PolicyItem) }));
            H("GetCustomerPaymentItem", b =>
            {
                var pols = Arr(Cust(b)["policies"]).ToList();
                var due = pols.Count(p => new[] { "PPM", "PMI", "LNP", "LNA" }.Any(k => (decimal)p["DUE"][k] != 0));
                return J(new { status = true, textError = (string)null, output = new { PolicyPayment = due > 0, UNLPolicyPayment = pols.Any(p => S(p, "PRODUCT_TYPE") == "UNL"), SumPolicy = due } });
            });
            H("GetPremiumNoticeURL", b =>
            {
                var p = Pol(b, Cust(b));
                return Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" }, URL = Self($"https://mba.example/HappylifeFSAPI/lornevia/PremiumNotice?token={S(p, "POLICY_ID")}") });
            });
            app.MapGet(HS + "lornevia/PremiumNotice", (string token) =>
            {
                var p = PolAny(new JsonObject { ["p"] = token });
                return Results.File(Pdf($"ใบแจ้งเบี้ย {S(p, "POLICY")}", $"Premium due {Money(p["DUE"]["PPM"])} THB on {S(p, "NXTDUE_DT")}"), "application/pdf");
            });
            H("GetCustomerPolicyDetail/ProductType", b =>
            {
                var p = PolAny(b);
                return J(new { status = true, textError = (string)null, output = new { POLICY_ID = (long)p["POLICY_ID"], PRODUCT_TYPE = S(p, "PRODUCT_TYPE") } });
            });

            Post(HS + "LORNEVIA/ApiELoan/policys", b =>
            {
                var l = Arr(Cust(b)["policies"]).Where(CanLoan);
                return Hs(new { isSuccess = true, data = new { policys = l.Select(p => new { policyId = (long)p["POLICY_ID"], policyNo = S(p, "POLICY"), title = S(p, "TITLE"), loanMax = (decimal)p["CV"] * 0.9m - (decimal)p["LOAN"] }) } });
            }, HsErr);
            Post(HS + "LORNEVIA/ApiELoan/verification", b =>
            {
                var p = PolAny(b);
                return Hs(new { isSuccess = true, data = new { isvalid = CanLoan(p), verificationId = CanLoan(p) ? "EL" + S(p, "POLICY_ID") : null, POLICY_ID = (long)p["POLICY_ID"], POLICY = S(p, "POLICY") } });
            }, HsErr);
            Post(HS + "LORNEVIA/ApiEWithdraw/verification", b =>
            {
                var p = PolAny(b);
                return Hs(new { isSuccess = true, data = new { isvalid = CanWithdraw(p), verificationId = CanWithdraw(p) ? "EW" + S(p, "POLICY_ID") : null, NXTDUE_DT_STR = ThaiDate(S(p, "NXTDUE_DT")), PAY_PREMIUM_FLG = S(p, "PAY_PREMIUM_FLG") } });
            }, HsErr);

            Func<JsonNode, IResult> allocation = b =>
            {
                var p = PolAny(b);
                var mine = Arr(p["FUNDS"]).Select(Fund).ToArray();
                if (mine.Length == 0) return HsErr("กรมธรรม์นี้ไม่ใช่กรมธรรม์ยูนิตลิงค์");
                // The allocation a settled payment asked for, by premium type (basic, regular top-up, ad hoc top-up); else the funds' own.
                JsonObject[] Alloc(string type) => p["ALLOCATION"]?[type] is JsonArray a ? Arr(a).Select(f => { var o = FundOut(FundInfo(S(f, "FUND_CODE"))); o["PROPORTION"] = (double)f["ALLOCATION"]; return o; }).ToArray() : mine;
                return J(new { status = true, textError = (string)null, output = new { policyUNLType = S(p, "TITLE"), policyText = $"กรมธรรม์เลขที่ {S(p, "POLICY")} มูลค่ากรมธรรม์ {Money(mine.Sum(f => (decimal)f["FUND_VALUE"]))} บาท",
                    fundData = Arr(Db["funds"]).Select(FundOut), AFRData = mine, BASIC = Alloc("BP"), REGULAR = Alloc("RT"), ADHOC = Alloc("AT"), VulnerablePerson = false } });
            };
            H("v2/GetCustomerFundAllocation", allocation);
            Post("/mba.example/JavaAPI/fund/fundAllocation", allocation, HsErr);
        }
    }
}
