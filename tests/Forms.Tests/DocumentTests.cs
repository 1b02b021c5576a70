// The Forms app's electronic documents (list, filter, file), personal history statements (list, filter, each detail page) and e-receipt sign-up, run on the device with the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class DocumentTests : IClassFixture<DocumentTests.LoggedIn>
{
    /// <summary>One session for the class, somchai logged in from the documents tile.</summary>
    public sealed class LoggedIn : IDisposable
    {
        public readonly FormsSession App = new FormsSession();
        public LoggedIn() => App.LogIn("เอกสารอิเล็กทรอนิกส์");
        public void Dispose() => App.Dispose();
    }

    const string Somchai = "1000012345";
    readonly FormsSession app;

    public DocumentTests(LoggedIn session)
    {
        app = session.App;
        var screen = app.Run("show");
        for (var i = 0; i < 5 && !screen.Contains("== page: LandingPage"); i++) screen = app.Run("back");
        if (screen.Contains("== popup: PopupEvent")) app.Run("tap ImageClose");
    }

    static JsonNode Hs(string name, object body)
    {
        var reply = new HttpClient().PostAsJsonAsync(FormsSession.Url + "/mba.example/HappylifeFSAPI/lornevia/" + name, body).Result.Content.ReadAsStringAsync().Result;
        return JsonNode.Parse((string)JsonNode.Parse(reply)["output"])["Data"];
    }

    static string Row(JsonNode item, params string[] fields) => string.Concat(fields.Select(f => (string)item[f] + "|"));

    /// <summary>Each row of the named list on the screen, its texts joined by "|".</summary>
    static List<string> Rows(string screen, string list)
    {
        var rows = new List<string>();
        var lines = screen.Split('\n').SkipWhile(l => !l.Contains("#" + list + " ")).ToList();
        var indent = lines[0].Length - lines[0].TrimStart().Length;
        foreach (var line in lines.Skip(1).TakeWhile(l => l.Length - l.TrimStart().Length > indent).Select(l => l.Trim()))
            if (Regex.IsMatch(line, @"^\[\d+\]$")) rows.Add("");
            else if (Regex.Match(line, "^(Label|CheckBox) .*\"(.*)\"$") is { Success: true } m) rows[^1] += m.Groups[2].Value + "|";
        return rows;
    }

    string Filter(string list, params string[] titles)
    {
        var rows = Rows(app.Run("tap Panel_Filter"), list);
        foreach (var t in titles) app.Run($"tap {list}[{rows.FindIndex(r => r.Contains("|" + t + "|"))}]/CheckBox");
        return app.Run("tap ค้นหา");
    }

    [Fact]
    public void Documents_list_the_customers_files_of_each_kind_a_filter_narrows_them_and_a_detail_opens_its_file()
    {
        var docs = Hs("ListElectronicDocument", new { UserId = Somchai }).AsArray();
        Assert.True(docs.Select(d => (string)d["DocumentType"]).Distinct().Count() > 1);
        var screen = app.Run("tap เอกสารอิเล็กทรอนิกส์");
        Assert.Equal(docs.Select(d => Row(d, "DocumentTitle", "DocumentDateText", "Policy")), Rows(screen, "ResultElectronicDocument"));

        var receipts = docs.Where(d => (string)d["DocumentType"] == "RECEIPT").ToList();
        screen = Filter("STKL_GroupDocument", (string)receipts[0]["DocumentTitle"]);
        Assert.Equal(receipts.Select(d => Row(d, "DocumentTitle", "DocumentDateText", "Policy")), Rows(screen, "ResultElectronicDocument"));

        var doc = receipts[0];
        screen = app.Run($"tap ResultElectronicDocument[0]/{doc["DocumentTitle"]}");
        Assert.Contains("== page: ElectronicDocumentDetail", screen);
        foreach (var v in new[] { doc["DocumentNo"], doc["PolicyDetail"]["PlanTitle"], doc["PolicyDetail"]["Summary"], doc["PolicyDetail"]["Status"] })
            Assert.Contains($"Label \"{v}\"", screen);
        var opened = Regex.Match(app.Run("tap ดาวน์โหลดเอกสาร"), @"\[phone\] open application/pdf: (.*" + doc["DocumentNo"] + @"\.pdf)").Groups[1].Value;
        var pdf = File.ReadAllText(opened);
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains($"{doc["DocumentType"]} {doc["DocumentNo"]}", pdf);
    }

    [Fact]
    public void Both_filters_keep_the_documents_of_the_kind_and_the_policy_ticked_and_cancel_shows_all_again()
    {
        var docs = Hs("ListElectronicDocument", new { UserId = Somchai }).AsArray();
        app.Run("tap เอกสารอิเล็กทรอนิกส์");
        var screen = Filter("STKL_GroupPolicy", "T1234567");
        Assert.Equal(docs.Where(d => (string)d["Policy"] == "T1234567").Select(d => Row(d, "DocumentTitle", "DocumentDateText", "Policy")), Rows(screen, "ResultElectronicDocument"));

        screen = Filter("STKL_GroupDocument", "ใบเสร็จรับเงินเบี้ยประกันภัย");
        var both = docs.Where(d => (string)d["Policy"] == "T1234567" && (string)d["DocumentType"] == "RECEIPT").ToList();
        Assert.Single(both);
        Assert.Equal(both.Select(d => Row(d, "DocumentTitle", "DocumentDateText", "Policy")), Rows(screen, "ResultElectronicDocument"));

        Assert.Equal(docs.Count, Rows(app.Run("tap Panel_Filter", "tap ยกเลิก"), "ResultElectronicDocument").Count);
        Assert.DoesNotContain("CheckBox [tap] \"on\"", app.Run("tap Panel_Filter"));
    }

    [Fact]
    public void History_lists_ten_items_then_the_rest_on_scrolling_and_a_filter_keeps_one_kind()
    {
        var items = Hs("GetDataPersonalHistoryStatement", new { UserId = Somchai }).AsArray();
        var fields = new[] { "TransactionTitle", "TransactionDateText", "TransactionNoTitle", "TransactionNo", "PolicyNo" };
        var screen = app.Run("tap เมนูอื่นๆ", "tap ประวัติรายการ");
        Assert.Equal(items.Take(10).Select(h => Row(h, fields)), Rows(screen, "ResultPersonalHistoryStatement"));
        Assert.Equal(items.Select(h => Row(h, fields)), Rows(app.Run("scroll ResultPersonalHistoryStatement"), "ResultPersonalHistoryStatement"));

        screen = Filter("STKL_GroupTransactionType", "ชำระเบี้ยประกันภัย");
        Assert.Equal(items.Where(h => (string)h["TransactionTypeToken"] == "PaymentPremium").Select(h => Row(h, fields)), Rows(screen, "ResultPersonalHistoryStatement"));
    }

    [Fact]
    public void Each_kind_of_history_item_opens_its_own_detail_page_with_the_servers_data()
    {
        var pages = new Dictionary<string, (string page, string[] fields)>
        {
            ["NewBisApplication"] = ("ApplicationDetail", new[] { "TransactionTitle", "TransactionDate", "ApplicationNo", "Status" }),
            ["NewBisPolicy"] = ("PolicyDetail", new[] { "TransactionTitle", "TransactionDate", "PolicyNo", "PolicyType", "PolicySend" }),
            ["ClaimHistory"] = ("ClaimHistory", new[] { "TransactionTitle", "ClaimDate", "ClaimNo", "ClaimStatus", "AdmitDate", "Hospital" }),
            ["PaymentPremium"] = ("PaymentPremium", new[] { "TransactionTitle", "PolicyNo", "PaymentDate", "PaymentAmount", "PaymentOption", "YearLot", "Mode", "NextDue", "MaturityDate" }),
            ["PolicyPayDividend"] = ("PayDividend", new[] { "TransactionTitle", "PolicyNo", "PaymentDate", "YearLot", "PaymentOption" }),
            ["PolicyPayMaturity"] = ("PayMaturity", new[] { "TransactionTitle", "PolicyNo", "PaymentDate", "PaymentOption" }),
            ["eService"] = ("eService", new[] { "TransactionTitle", "PolicyNo", "ProcessDate", "RequestSystem", "Status" }),
        };
        var items = Hs("GetDataPersonalHistoryStatement", new { UserId = Somchai }).AsArray().ToList();
        app.Run("tap เมนูอื่นๆ", "tap ประวัติรายการ", "scroll ResultPersonalHistoryStatement");

        foreach (var (type, (page, fields)) in pages)
        {
            var item = items.First(h => (string)h["TransactionTypeToken"] == type);
            var detail = Hs("GetDataPersonalHistoryStatementDetail", new { TransactionToken = (string)item["TransactionToken"] })["TransactionDetail"];
            var screen = app.Run($"tap ResultPersonalHistoryStatement[{items.IndexOf(item)}]/{item["TransactionNo"]}");
            Assert.Contains($"== page: {page} ", screen);
            foreach (var f in fields) Assert.Contains($"Label \"{detail[f]}\"", screen);
            app.Run("back");
        }
    }

    [Fact]
    public void The_e_receipt_tile_opens_the_sign_up_web_page_and_sends_the_customers_token()
    {
        var screen = app.Run("tap สมัครรับ e-Receipt/ e-Document");
        Assert.Contains($"WebViewHeaderRequest #WebView_eServices \"{FormsSession.Url}/smartpro.example/SmartRequestOnline/JalvoTor/Ereceipt/weblanding\" (sends TokenLORNEVIAHappyLife: {Somchai})", screen);
        Assert.Contains("== page: LandingPage", app.Run("tap imageClose"));
    }

    [Fact]
    public void Without_a_network_the_tile_shows_the_offline_popup_and_a_document_the_apps_alert()
    {
        try
        {
            app.Run("set connected false");
            Assert.Contains("== popup: PopUpInternetPage", app.Run("tap เอกสารอิเล็กทรอนิกส์"));
            app.Run("set connected true", "back", "tap เอกสารอิเล็กทรอนิกส์", "set connected false");
            Assert.Contains("\"กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต\"", app.Run("tap ResultElectronicDocument[0]/ใบเสร็จรับเงินเบี้ยประกันภัย"));
            Assert.Contains("== page: ListElectronicDocument", app.Run("answer ตกลง"));
        }
        finally
        {
            app.Run("set connected true");
        }
    }
}
