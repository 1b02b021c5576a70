// Stand-in for the insurer's document and notification services: e-documents (PDF made here), personal history, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        // A minimal valid PDF: one page, Helvetica, the given lines (non-ASCII characters shown as '?').
        static byte[] Pdf(params string[] lines)
        {
            string Esc(string s) => new string((s ?? "").Select(ch => ch < 32 || ch > 126 ? '?' : ch).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var text = "BT /F1 14 Tf 50 790 Td 18 TL " + string.Concat(lines.Select(l => $"({Esc(l)}) Tj T* ")) + "ET";
            var objs = new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var sb = new StringBuilder("%PDF-1.4\n");
            var offs = new List<int>();
            for (int i = 0; i < objs.Length; i++) { offs.Add(sb.Length); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
            int x = sb.Length;
            sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
            foreach (var o in offs) sb.Append($"{o:D10} 00000 n \n");
            sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{x}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        object Doc(JsonObject c, JsonObject d)
        {
            var p = Arr(c["policies"]).First(x => S(x, "POLICY_ID") == S(d, "POLICY_ID"));
            return new { DocumentDate = S(d, "DocumentDate"), DocumentDateText = ThaiDate(S(d, "DocumentDate")), DocumentTitle = S(d, "DocumentTitle"), DocumentNo = S(d, "DocumentNo"), DocumentType = S(d, "DocumentType"),
                DocumentToken = S(d, "DocumentType"), Policy = S(p, "POLICY"), PolicyToken = S(p, "POLICY_ID"), FileToken = S(c, "NAME_ID") + ":" + S(d, "DocumentNo"),
                PolicyDetail = new { PolicyNo = S(p, "POLICY"), PlanTitle = S(p, "TITLE"), Summary = Money(p["SUMM"]), YearLot = $"{p["POL_YR"]}/{p["POL_LT"]}", IssueDate = ThaiDate(S(p, "ISU_DT")), Status = S(p, "STATUS") } };
        }
        IEnumerable<(string type, string title, string no, string date, JsonObject p, object detail)> History(JsonObject c)
        {
            foreach (var p in Arr(c["policies"]))
                foreach (var x in Arr(p["PAYMENTS"]))
                    yield return ("PaymentPremium", "ชำระเบี้ยประกันภัย", S(x, "RECEIPT_NO"), S(x, "PAY_DT"), p, new { TransactionTitle = "ชำระเบี้ยประกันภัย", PolicyNo = S(p, "POLICY"), PaymentDate = ThaiDate(S(x, "PAY_DT")),
                        PaymentAmount = Money(x["AMOUNT"]), PaymentOption = S(x, "CHANNEL"), YearLot = $"{x["POL_YR"]}/{x["POL_LT"]}", Mode = S(p, "P_MODE_DESC"), NextDue = ThaiDate(S(p, "NXTDUE_DT")), MaturityDate = ThaiDate(S(p, "MAT_DT")) });
            foreach (var x in Arr(c["claims"]))
            {
                var p = Arr(c["policies"]).First(y => S(y, "POLICY_ID") == S(x, "POLICY_ID"));
                yield return ("ClaimHistory", "เรียกร้องสินไหม", S(x, "CLM_DOC_NO"), S(x, "CLAIM_DT"), p, new { TransactionTitle = "เรียกร้องสินไหม", ClaimDate = ThaiDate(S(x, "CLAIM_DT")), ClaimNo = S(x, "CLM_DOC_NO"),
                    ClaimStatus = S(x, "STATUS_DESC"), AdmitDate = ThaiDate(S(x, "ADMIT_DT")), Hospital = S(x, "HOSPITAL"), ClaimAccess = new[] { new { ClaimAccessNo = S(x, "CLM_DOC_NO"), ClaimAccessStatus = S(x, "STATUS_DESC"),
                    ClaimAccessResult = S(x, "DIAGNOSIS"), IsShowDeniedDetail = false, DeniedDetail = "", IsShowClaimPolicy = true, ClaimPolicy = new[] { new { PolicyNo = S(p, "POLICY"), PayAmount = Money(x["PAID_AMOUNT"]) } },
                    IsShowDocumentRequest = false, DocumentRequest = Array.Empty<object>() } } });
            }
            foreach (var x in Arr(c["history"]))
            {
                var p = Arr(c["policies"]).First(y => S(y, "POLICY_ID") == S(x, "POLICY_ID"));
                var d = x["Detail"].DeepClone().AsObject();
                d["TransactionTitle"] = S(x, "TransactionTitle");
                foreach (var k in new[] { "TransactionDate", "PaymentDate", "ProcessDate" }) d[k] = ThaiDate(S(x, "TransactionDate"));
                d["ApplicationNo"] = S(x, "TransactionNo");
                d["PolicyNo"] = S(p, "POLICY");
                yield return (S(x, "TransactionType"), S(x, "TransactionTitle"), S(x, "TransactionNo"), S(x, "TransactionDate"), p, d);
            }
        }

        void MapDocuments()
        {
            H("ListElectronicDocument", b => { var c = Cust(b); return HsOk(Arr(c["documents"]).OrderByDescending(d => S(d, "DocumentDate")).Select(d => Doc(c, d))); });
            // A document's file by its token (customer:document), as the app downloads it and as the receipt address of a payment's notification opens it.
            byte[] DocFile(string token)
            {
                var t = (token ?? "").Split(':');
                var c = Customers.FirstOrDefault(x => S(x, "NAME_ID") == t[0]);
                var d = c == null ? null : Arr(c["documents"]).FirstOrDefault(x => t.Length > 1 && S(x, "DocumentNo") == t[1]);
                if (d == null) return null;
                var p = Arr(c["policies"]).First(x => S(x, "POLICY_ID") == S(d, "POLICY_ID"));
                return Pdf($"LORNEVIA Happy Life - {S(d, "DocumentType")} {S(d, "DocumentNo")}", $"Policy {S(p, "POLICY")}", $"Date {S(d, "DocumentDate")}", $"Customer {S(c, "NAME_ID")}");
            }
            H("DownloadElectronicDocument", b => DocFile(V(b, "FileToken")) is byte[] f ? HsOk(new { FileByte = f, FileName = V(b, "FileToken").Split(':')[1] + ".pdf", ContentType = "application/pdf" }) : HsNo("ไม่พบเอกสาร"));
            app.MapGet(HS + "lornevia/ElectronicDocument", (string token) => { lock (Db) return DocFile(token) is byte[] f ? Results.File(f, "application/pdf") : Results.NotFound(); });
            H("GetDataPersonalHistoryStatement", b =>
            {
                var c = Cust(b);
                return HsOk(History(c).OrderByDescending(h => h.date).Select(h => new { TransactionDate = h.date, TransactionDateText = ThaiDate(h.date), TransactionTitle = h.title, TransactionNoTitle = "เลขที่อ้างอิง",
                    TransactionNo = h.no, PolicyNo = S(h.p, "POLICY"), TransactionToken = S(c, "NAME_ID") + ":" + h.no, PolicyToken = S(h.p, "POLICY_ID"), TransactionTypeToken = h.type }));
            });
            H("GetDataPersonalHistoryStatementDetail", b =>
            {
                var t = (V(b, "TransactionToken") ?? "").Split(':');
                var c = Customers.FirstOrDefault(x => S(x, "NAME_ID") == t[0]);
                var h = c == null ? default : History(c).FirstOrDefault(x => t.Length > 1 && x.no == t[1]);
                return h.no == null ? HsNo("ไม่พบรายการ") : HsOk(new { TransactionType = h.type, TransactionDetail = h.detail });
            });

            H("GetNotification", b => Hs(Arr(Cust(b)["notifications"]).Where(n => S(n, "DELETE_FLG") != "Y").OrderByDescending(n => S(n, "NOTIFICATION_DT"))
                .Select(n => { var o = n.DeepClone().AsObject(); o["NOTI_DATE_STR"] = ThaiDate(S(n, "NOTIFICATION_DT")); o["FSYSTEM_DT"] = S(n, "NOTIFICATION_DT"); return o; })));
            H("UpdateNotiStatus", b =>
            {
                var c = Cust(b);
                var n = Arr(c["notifications"]).FirstOrDefault(x => S(x, "NOTI_ID") == V(b, "NOTI_ID"));
                var field = V(b, "TASK") switch { "READ" => "READ_FLG", "DELE" => "DELETE_FLG", "FAVO" => "FAVOURITE_FLG", "SAVE" => "SAVE_FLG", _ => null };
                if (n == null || field == null) return Hs(Done(false, "ไม่พบการแจ้งเตือน"));
                n[field] = V(b, "TASK_FLG") ?? "Y";
                return Hs(Done());
            });
            H("NotiManageToken", b =>
            {
                var tokens = List(Db, "pushTokens");
                var old = Arr(tokens).FirstOrDefault(x => S(x, "DEVICE_ID") == V(b, "DEVICE_ID"));
                if (old != null) tokens.Remove(old);
                if (V(b, "MANAGE_TYPE") != "delete") tokens.Add(new JsonObject { ["NOTI_TOKEN"] = V(b, "NOTI_TOKEN"), ["NAME_ID"] = V(b, "NAME_ID"), ["DEVICE_ID"] = V(b, "DEVICE_ID"), ["PLATFORM"] = V(b, "PLATFORM") });
                return Hs(Done());
            });
        }
    }
}
