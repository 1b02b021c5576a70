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
        object ClaimHead(JsonObject c, JsonObject x)
        {
            var p = Arr(c["policies"]).First(y => S(y, "POLICY_ID") == S(x, "POLICY_ID"));
            return new
            {
                clmDocNo = S(x, "CLM_DOC_NO"), clmPayNo = S(x, "PAY_NO") == null ? Array.Empty<string>() : new[] { S(x, "PAY_NO") }, policyNumber = S(p, "POLICY"), certNumber = S(x, "CERT_NO"),
                claimDate = S(x, "ADMIT_DT"), clmDocDate = S(x, "CLAIM_DT"), hqRcvDate = DateTime.Parse(S(x, "CLAIM_DT")).AddDays(1).ToString("yyyy-MM-dd"), stepDetail = S(x, "STATUS_DESC"),
                stepDetailDate = S(x, "PAY_DT") ?? S(x, "CLAIM_DT"), recieptAmounts = (decimal)x["CLAIM_AMOUNT"], payAmounts = (decimal)x["PAID_AMOUNT"], hospital = S(x, "HOSPITAL"), diagnosis = S(x, "DIAGNOSIS"),
                nameCode = FullName(c), isBenfitGroupDetails = Arr(x["BENEFITS"]).Any(), isPolicyDetails = true, isPayReceiver = x["PAYEE"] != null, documentRequest = Array.Empty<object>()
            };
        }
        IEnumerable<JsonObject> Claims(JsonObject c, string type) => Arr(c["claims"]).Where(x => S(x, "TYPE") == type).OrderByDescending(x => S(x, "CLAIM_DT"));
        IEnumerable<(JsonObject c, JsonObject x)> ClaimsByNo(JsonNode b)
        {
            var vals = Strs(b).ToHashSet();
            return Customers.SelectMany(c => Arr(c["claims"]).Select(x => (c, x))).Where(t => vals.Contains(S(t.x, "CLM_DOC_NO")) || vals.Contains(S(t.x, "PAY_NO")));
        }
        IResult Latest(JsonNode b, string type)
        {
            var c = Cust(b);
            var x = Claims(c, type).FirstOrDefault();
            return x == null ? HsErr("ไม่พบข้อมูลการเรียกร้องสินไหม") : Hs(ClaimHead(c, x));
        }
        IResult Period(JsonNode b, string type, string from, string to)
        {
            var c = Cust(b);
            DateTime.TryParse(V(b, from), out var f);
            var t = DateTime.TryParse(V(b, to), out var e) ? e : DateTime.MaxValue;
            return Hs(Claims(c, type).Where(x => DateTime.Parse(S(x, "CLAIM_DT")) >= f.Date && DateTime.Parse(S(x, "CLAIM_DT")) <= t).Select(x => ClaimHead(c, x)));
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
                var t = ClaimsByNo(b).FirstOrDefault();
                if (t.x == null) return HsErr("ไม่พบข้อมูลการเรียกร้องสินไหม");
                var groups = Arr(t.x["BENEFITS"]).Select(y => S(y, "benefitGroupCode")).Distinct().ToList();
                return Hs(groups.Select((g, i) => new
                {
                    blockNumber = i + 1, benefitGroupName = Arr(t.x["BENEFITS"]).First(y => S(y, "benefitGroupCode") == g)["benefitGroupName"]?.ToString(),
                    benefitDetails = Arr(t.x["BENEFITS"]).Where(y => S(y, "benefitGroupCode") == g).Select(y => new { clmDocNo = S(t.x, "CLM_DOC_NO"), policyNumber = S(t.x, "CERT_NO"), certNumber = S(t.x, "CERT_NO"),
                        benefitCode = S(y, "benefitCode"), benefitName = S(y, "benefitName"), claimAmounts = (decimal)y["claimAmount"], payAmounts = (decimal)y["paidAmount"] })
                }));
            });
            H("ClaimsCompensatedByClmDocNo", b => Hs(ClaimsByNo(b).Select(t => new { clmDocNo = S(t.x, "CLM_DOC_NO"), policyNumber = S(t.x, "CERT_NO"), certNumber = S(t.x, "CERT_NO"),
                benefitName = S(t.x, "DIAGNOSIS"), payAmounts = (decimal)t.x["PAID_AMOUNT"], recieptAmounts = (decimal)t.x["CLAIM_AMOUNT"] })));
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
