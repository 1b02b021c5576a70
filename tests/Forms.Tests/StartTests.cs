// Issue 4: the Forms app, started from App on the device with the server stand-in, shows the landing page with its tiles and the server's banners.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CustomerApp;
using CustomerApp.Stubs;
using Xunit;

public class StartTests
{
    [Fact]
    public async Task The_app_starts_on_the_landing_page_with_its_tiles_and_the_servers_banners()
    {
        var server = CustomerApp.Server.Server.Build(new string[0]);
        server.Urls.Add("http://127.0.0.1:0");
        await server.StartAsync();
        var url = server.Urls.First();
        Environment.SetEnvironmentVariable("CUSTOMERAPP_SERVER", url);
        Environment.SetEnvironmentVariable("CUSTOMERAPP_DATA", Directory.CreateTempSubdirectory().FullName);
        var banners = JsonNode.Parse(await new HttpClient().GetStringAsync(url + "/hpl.example/lornevia_SmcMobile/api/v1/banners/list/0,1000")).AsArray();
        using var device = FormsDevice.Start(() => new App());

        Assert.Contains("TermsLaunchPage", device.Run("show"));
        device.Run("tap ยินยอม");
        var screen = device.Run("tap ข้าม");

        Assert.Contains("== page: LandingPage", screen);
        foreach (var tile in new[] { "ค้นหาโรงพยาบาล", "แบบประกันที่เหมาะกับคุณ", "HAPPY LIFE CLUB", "เคลม", "ชำระเงิน/ใบแจ้งเตือนชำระเบี้ย" })
            Assert.Contains(tile, screen);
        Assert.Contains($"#MyCarouselView ({banners.Count} items)", screen);
        Assert.Contains((string)banners[0]["Photo"], screen);
        Assert.Contains("== page: Hospital", device.Run("tap ค้นหาโรงพยาบาล"));
        await server.StopAsync();
    }
}
