// Stand-in for the insurer's claim services: medical and compensated claims, their benefits and payees, claim requests sent online.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        // One claim document: its rows (one for each policy it was paid from), summed.
        object ClaimHead(JsonObject c, params JsonObject[] xs)
        {
            var x = xs[0];
            return new
            {
                clmDocNo = S(x, "CLM_DOC_NO"), clmPayNo = xs.Select(y => S(y, "PAY_NO")).Where(n => n != null).ToArray(), policyNumber = PolNo(c, x), certNumber = S(x, "CERT_NO"),
                claimDate = S(x, "ADMIT_DT"), clmDocDate = S(x, "CLAIM_DT"), hqRcvDate = DateTime.Parse(S(x, "CLAIM_DT")).AddDays(1).ToString("yyyy-MM-dd"), stepDetail = S(x, "STATUS_DESC"),
                stepDetailDate = S(x, "PAY_DT") ?? S(x, "CLAIM_DT"), recieptAmounts = xs.Sum(y => (decimal)y["CLAIM_AMOUNT"]), payAmounts = xs.Sum(y => (decimal)y["PAID_AMOUNT"]), hospital = S(x, "HOSPITAL"), diagnosis = S(x, "DIAGNOSIS"),
                nameCode = FullName(c), isBenfitGroupDetails = xs.Any(y => y["PAY_NO"] != null && Arr(y["BENEFITS"]).Any()), isPolicyDetails = true, isPayReceiver = xs.Any(y => y["PAYEE"] != null),
                documentRequest = xs.SelectMany(y => y["DOC_REQUEST"]?.AsArray() ?? new JsonArray()).Select(d => new { documentName = d.ToString() })
            };
        }
        string PolNo(JsonObject c, JsonObject x) => S(Arr(c["policies"]).First(y => S(y, "POLICY_ID") == S(x, "POLICY_ID")), "POLICY");
        IEnumerable<JsonObject[]> Claims(JsonObject c, string type) => Arr(c["claims"]).Where(x => S(x, "TYPE") == type).GroupBy(x => S(x, "CLM_DOC_NO")).Select(g => g.ToArray())
            .OrderByDescending(g => S(g[0], "CLAIM_DT"));
        IEnumerable<(JsonObject c, JsonObject x)> ClaimsByNo(JsonNode b)
        {
            var vals = Strs(b).ToHashSet();
            return Customers.SelectMany(c => Arr(c["claims"]).Select(x => (c, x))).Where(t => vals.Contains(S(t.x, "CLM_DOC_NO")) || vals.Contains(S(t.x, "PAY_NO")));
        }
        IResult Latest(JsonNode b, string type)
        {
            var c = Cust(b);
            var x = Claims(c, type).FirstOrDefault();
            return x == null ? J(new { status = true, output = "", textError = (string)null }) : Hs(ClaimHead(c, x));
        }
        IResult Period(JsonNode b, string type, string from, string to)
        {
            var c = Cust(b);
            DateTime.TryParse(V(b, from), out var f);
            var t = DateTime.TryParse(V(b, to), out var e) ? e : DateTime.MaxValue;
            return Hs(Claims(c, type).Where(x => DateTime.Parse(S(x[0], "ADMIT_DT")) >= f.Date && DateTime.Parse(S(x[0], "ADMIT_DT")) <= t).Select(x => ClaimHead(c, x)));
        }
        IResult Payees(JsonNode b) => Hs(ClaimsByNo(b).Where(t => t.x["PAYEE"] != null).Select(t => new
        {
            name = S(t.x["PAYEE"], "name"), accountNumber = S(t.x["PAYEE"], "accountNumber"), bankName = S(t.x["PAYEE"], "bankName"), payMode = S(t.x["PAYEE"], "payType"), payeeType = "ผู้เอาประกันภัย",
            payAmounts = (decimal)t.x["PAID_AMOUNT"], payDate = S(t.x, "PAY_DT"), clmPayNo = S(t.x, "PAY_NO")
        }));

        void MapClaims()
        {
            H("ClaimsMedicalLatest", b => Latest(b, "MED"));
            H("ClaimsCompensatedLatest", b => Latest(b, "COMP"));
            H("ClaimsMedicalHistory", b => Period(b, "MED", "start_dt", "end_dt"));
            H("ClaimsCompensatedHistory", b => Period(b, "COMP", "startDate", "endDate"));
            H("ClaimsMedicalByPolicy", b => Hs(ClaimsByNo(b).Select(t => ClaimHead(t.c, t.x))));
            H("ClaimsMedicalPayee", Payees);
            H("ClaimsCompensatedPayee", Payees);
            H("ClaimsMedicalBenefitGroup", b => Hs(ClaimsByNo(b).SelectMany(t => Arr(t.x["BENEFITS"])).GroupBy(y => S(y, "benefitGroupCode"))
                .Select(g => new { benefitGroupCode = g.Key, benefitGroupName = S(g.First(), "benefitGroupName"), claimAmounts = g.Sum(y => (decimal)y["claimAmount"]), payAmounts = g.Sum(y => (decimal)y["paidAmount"]) })));
            H("ClaimsMedicalBenefitDetail", b =>
            {
                var t = ClaimsByNo(b).FirstOrDefault(y => Strs(b).Contains(S(y.x, "CERT_NO")));
                if (t.x == null) return HsErr("ไม่พบข้อมูลการเรียกร้องสินไหม");
                var groups = Arr(t.x["BENEFITS"]).Select(y => S(y, "benefitGroupCode")).Distinct().ToList();
                return Hs(groups.Select(g => new
                {
                    blockNumber = Array.IndexOf(new[] { "IPD", "PA", "OPD", "MR" }, g) + 1, benefitGroupName = Arr(t.x["BENEFITS"]).First(y => S(y, "benefitGroupCode") == g)["benefitGroupName"]?.ToString(),
                    benefitDetails = Arr(t.x["BENEFITS"]).Where(y => S(y, "benefitGroupCode") == g).Select(y => new { clmDocNo = S(t.x, "CLM_DOC_NO"), policyNumber = PolNo(t.c, t.x), certNumber = S(t.x, "CERT_NO"),
                        benefitCode = S(y, "benefitCode"), benefitName = S(y, "benefitName"), claimAmounts = (decimal)y["claimAmount"], payAmounts = (decimal)y["paidAmount"] })
                }));
            });
            H("ClaimsCompensatedByClmDocNo", b => Hs(ClaimsByNo(b).SelectMany(t => Arr(t.x["BENEFITS"]).Select(y => new { clmDocNo = S(t.x, "CLM_DOC_NO"), policyNumber = PolNo(t.c, t.x),
                certNumber = S(t.x, "CERT_NO"), benefitName = S(y, "benefitName"), payAmounts = (decimal)y["paidAmount"], recieptAmounts = (decimal)y["claimAmount"] }))));
            H("UploadRequestOnline", b =>
            {
                var c = FindCust(b);
                if (c == null) return Hs(Done(false, "ไม่พบข้อมูลลูกค้า"));
                var no = "Q" + NewId();
                List(c, "requests").Add(new JsonObject { ["REQUEST_NO"] = no, ["DATE"] = DateTime.Now.ToString("s"), ["DATA"] = b.DeepClone() });
                return Hs(new { Successed = true, ErrorMessage = "", REQUEST_NO = no });
            });
        }
    }
}
