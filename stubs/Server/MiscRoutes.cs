// Stand-in for the insurer's remaining services: profile, account deletion, fund lists and fact sheets, loan forms, claim forms, links, banners and branches.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        void MapMisc()
        {
            app.MapPost(HS + "lornevia/MaintainCI", async (HttpRequest r) =>
            {
                var text = (await new StreamReader(r.Body).ReadToEndAsync()).Trim().Trim('\'');
                JsonNode b = null;
                try { b = JsonNode.Parse(text); } catch { }
                var c = FindCust(new JsonObject { ["t"] = V(b, "nameID") });
                if (c == null) return HsErr("ไม่พบข้อมูลลูกค้า");
                foreach (var kv in (b["Information"] as JsonObject ?? new JsonObject()).Where(kv => new[] { "EMAIL", "MOBILE", "ADDRESS", "LINE_ID", "OCCUPATION", "ACTIVITY" }.Contains(kv.Key.ToUpper())))
                    c[kv.Key.ToUpper()] = kv.Value?.ToString();
                return Hs(new { RESULT = "true", MESSAGE = "บันทึกข้อมูลสำเร็จ" });
            });
            H("RequestCI/GetCustomerLineID", b => { var c = Cust(b); return Hs(new { NAME_ID = S(c, "NAME_ID"), LINE_ID = S(c, "LINE_ID") }); });
            H("AccountDeletion", b =>
            {
                var c = FindCust(b);
                if (c == null) return Hs(new { StatusUser = "NF" });
                c["DELETION_TICKET"] = Guid.NewGuid().ToString("N");
                return Hs(new { StatusUser = "FD", AccessToken = S(c, "DELETION_TICKET"), Url = "https://mba.example/AccountDeletion?ticket=" + S(c, "DELETION_TICKET"), ErrorMessage = (string)null });
            });

            H("Master/GetFundType", b => J(new { status = true, textError = (string)null, output = new { fundtype_ORDER_BUY_SELL = new[] { "ATU", "RTU", "STP", "SWO" }.Select(t => new { FUND_TYPE = t, VALUE = t == "STP" ? "N" : "Y" }) } }));
            H("Master/GetFUNDListWeb", b => J(new { status = true, textError = (string)null, output = Arr(Db["funds"]).Select((f, i) => new { FUND_CODE = S(f, "FUND_CODE"), FUND_TITLE = S(f, "FUND_TITLE"), FUND_TITLE_FACT = Path.GetFileNameWithoutExtension(S(f, "FACT_SHEET")), FUND_SHO_DESC = S(f, "FUND_DISPLAY_V1"),
                FUND_TYPE = S(f, "FUND_TYPE"), FUND_CATE_CODE = S(f, "FUND_CATE_CODE"), FUND_CATE_DESC = S(f, "FUND_CATE_DESC"), FUND_ORDER = i + 1, FUND_PERCENT = "0", FUND_PERCENTVALUE = "0", FUND_PRC_STAT = "A",
                FUND_SHEET_STATUS = (int)f["FUND_RISK_LEVEL"] >= 6 ? 1 : 0, INV_TYPE = "I", NVDR_FUNDTYPE = "N", POLICY_ID = V(b, "POLICY_ID") }) }));
            Func<JsonNode, IResult> funds = b => Hs(Arr(Db["funds"]).Select(f => new { FUND_CODE = S(f, "FUND_CODE"), FUND_TITLE = S(f, "FUND_TITLE"), FUND_DISPLAY = S(f, "FUND_DISPLAY_V1"), FUND_TYPE = S(f, "FUND_TYPE"),
                FUND_RISK_LEVEL = (int)f["FUND_RISK_LEVEL"], FACT_SHEET = Self(S(f, "FACT_SHEET")), NAV = (decimal)f["NAV"] }));
            H("UL_GetFund", funds);
            H("UL_GetFundATU", funds);
            H("FundFactSheetFile", b =>
            {
                var codes = Strs(b).Where(s => Arr(Db["funds"]).Any(f => S(f, "FUND_CODE") == s)).ToList();
                return codes.Count == 0 ? HsErr("ไม่พบกองทุน") : J(new { status = true, textError = (string)null, output = new { fileName = "FundFactSheet.pdf", contentType = "application/pdf",
                    fileByte = Pdf(new[] { "Fund fact sheet" }.Concat(codes.Select(c => $"{c}: NAV {FundInfo(c)["NAV"]}, risk level {FundInfo(c)["FUND_RISK_LEVEL"]}")).ToArray()) } });
            });
            Func<JsonNode, IResult> factLog = b => { List(Db, "factSheetReads").Add(b?.DeepClone()); return J(new { status = true, textError = (string)null, output = b }); };
            H("Validate/FundFactSheetFile", factLog);
            H("FundFactSheet_Log", factLog);
            H("ValidateFundcodeConsent", b =>
            {
                var p = PolAny(b);
                var picked = Strs(b).Where(s => Arr(Db["funds"]).Any(f => S(f, "FUND_CODE") == s)).Select(FundInfo).ToList();
                bool fif = picked.Any(f => S(f, "FIF_TYPE") == "Y"), risk = picked.Any(f => (int)f["FUND_RISK_LEVEL"] >= 6);
                return J(new { Status = true, TextError = (string)null, Output = new { FifFlg = fif ? "Y" : "N", FifText = fif ? "กองทุนที่เลือกมีการลงทุนในต่างประเทศ มีความเสี่ยงจากอัตราแลกเปลี่ยน" : "",
                    RiskFlg = risk ? "Y" : "N", RiskText = risk ? "กองทุนที่เลือกมีความเสี่ยงสูงกว่าระดับที่ท่านยอมรับได้" : "", policyUNLType = S(p, "TITLE"), policyText = "กรมธรรม์เลขที่ " + S(p, "POLICY") } });
            });

            H("GetDataContractDetail", b =>
            {
                var r = Customers.SelectMany(c => Arr(c["policies"])).SelectMany(p => Arr(p["RIDERS"])).FirstOrDefault(x => S(x, "RDPLAN_ID") == V(b, "p")) ?? throw new ApiError("ไม่พบข้อมูลสัญญาเพิ่มเติม");
                var summ = decimal.Parse(V(b, "p2"));
                return Hs(new { DATA_CONTRACT_DETAIL = Arr(r["CONTRACT"]).Select((x, i) => new { TITLE = S(x, "TITLE"), ASSU_SUMM = summ * (decimal)x["RATE"] / 100, MESSAGE_SUMM = Money(summ * (decimal)x["RATE"] / 100) + " บาท", PRINT_SEQ = i + 1 }) });
            });
            H("HealthOtherCoverage/GetDocument", b => Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" },
                DATA_FILE = new { FileName = $"{V(b, "document_code")}.pdf", FileData = Pdf("Health coverage document", "Document " + V(b, "document_code"), "Image " + V(b, "img_id")) } }));

            H("DownloadLoanURL", b => Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" }, URL = Self("https://mba.example/HappylifeFSAPI/lornevia/LoanForm.pdf") }));
            app.MapGet(HS + "lornevia/LoanForm.pdf", () => Results.File(Pdf("Policy loan request form", "Name: ____________", "Policy no.: ____________", "Amount: ____________"), "application/pdf"));
            H("SendLoanFormNew", b =>
            {
                var c = Cust(b);
                var mail = V(b, "eMail");
                if (string.IsNullOrWhiteSpace(mail) || !mail.Contains('@')) return Hs(Done(false, "กรุณากรอกอีเมลให้ถูกต้อง"));
                List(Db, "mails").Add(new JsonObject { ["to"] = mail, ["NAME_ID"] = S(c, "NAME_ID"), ["subject"] = "แบบฟอร์มกู้กรมธรรม์", ["date"] = DateTime.Now.ToString("s") });
                return Hs(Done());
            });
            Post(HS + "LORNEVIA/Touchpoint/Getlink", b => Hs(new { link = "https://survey.example/touchpoint?key=" + string.Join("-", Strs(b).Where(s => !string.IsNullOrEmpty(s))) }), HsErr);

            H("ClaimsGetGroup", b => Hs(new { Success = true, DataGroup = Arr(Db["claimForms"]).Select(g => new { GROUP_ID = (int)g["GROUP_ID"], DESCRIPTION = S(g, "DESCRIPTION"), ACTIVE = S(g, "ACTIVE") }) }));
            H("ClaimsGetGroupById", b =>
            {
                var g = Arr(Db["claimForms"]).FirstOrDefault(x => Strs(b).Contains(S(x, "GROUP_ID"))) ?? throw new ApiError("ไม่พบกลุ่มเอกสาร");
                return Hs(new { Success = true, DataGroup = new[] { new { GROUP_ID = (int)g["GROUP_ID"], DESCRIPTION = S(g, "DESCRIPTION"), ACTIVE = S(g, "ACTIVE"), DOCUMENT = Arr(g["DOCS"]).Select(x => new { GROUP_ID = (int)g["GROUP_ID"],
                    DOC_ID = (int)x["DOC_ID"], DOC_NAME = S(x, "DOC_NAME"), URL = Self($"https://mba.example/HappylifeFSAPI/lornevia/ClaimForm/{x["DOC_ID"]}.pdf") }) } } });
            });
            app.MapGet(HS + "lornevia/ClaimForm/{id}.pdf", (string id) => Results.File(Pdf("Claim form " + id, "Please fill in and send with the medical certificate."), "application/pdf"));

            G("GenerateLinkSystemLeadAndCampaign", b => { var c = Token(b); return new { UrlSystem = "https://mba.example/LeadCampaign/Index", HeaderName = "X-Customer-Token", HeaderToken = S(c, "NAME_ID") }; });
            G("GenerateLinkSystemOutstandingBalance", b => { var c = Token(b); c["LINK_TOKEN"] = Guid.NewGuid().ToString("N"); return new { UrlSystem = Self("https://mba.example/OutstandingBalance/Index?token=" + S(c, "LINK_TOKEN")), HeaderName = "X-Customer-Token", HeaderToken = S(c, "NAME_ID") }; });
            G("GetDataTouchPointSurvey", b => { var c = Token(b); return new { Link = $"https://survey.example/touchpoint?key={V(b, "TouchPointKey")}&customer={S(c, "NAME_ID")}" }; });

            app.MapGet("/hpl.example/magazine/{name}.pdf", (string name) => Arr(Db["magazines"]).FirstOrDefault(m => S(m, "PDFFileUrl").EndsWith("/" + name + ".pdf")) is JsonObject m
                ? Results.File(Pdf("Happy Life Magazine " + name, S(m, "ShareURL")), "application/pdf") : Results.NotFound());
            app.MapGet("/hpl.example/factsheet/{code}.pdf", (string code) => Results.File(Pdf("Fund fact sheet " + code, $"NAV {FundInfo(code)["NAV"]}", $"Risk level {FundInfo(code)["FUND_RISK_LEVEL"]}"), "application/pdf"));
            Get(EDDY + "banners/list/{range}", r => Page(Db["banners"], (string)r.RouteValues["range"]));
            Get(EDDY + "branchs/list/{range}", r => Page(Db["branches"], (string)r.RouteValues["range"]));
            Get(EDDY + "branchs/detail/{id}", r => Arr(Db["branches"]).FirstOrDefault(x => S(x, "BranchID") == (string)r.RouteValues["id"]) ?? throw new ApiError("ไม่พบสาขา"));
            Get(EDDY + "hospitals/detail/{id}", r => Arr(Db["hospitals"]).FirstOrDefault(x => S(x, "ID") == (string)r.RouteValues["id"]) ?? throw new ApiError("ไม่พบโรงพยาบาล"));
        }
    }
}
