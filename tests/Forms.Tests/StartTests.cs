// The Forms app, started from App on the device with the server stand-in, shows the landing page with its tiles and the server's banners.
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

public class StartTests
{
    [Fact]
    public async Task The_app_starts_on_the_landing_page_with_its_tiles_and_the_servers_banners()
    {
        using var app = new FormsSession();
        var banners = JsonNode.Parse(await new HttpClient().GetStringAsync(FormsSession.Url + "/hpl.example/lornevia_SmcMobile/api/v1/banners/list/0,1000")).AsArray();
        var screen = app.Run("show");

        Assert.Contains("== page: LandingPage", screen);
        foreach (var tile in new[] { "ค้นหาโรงพยาบาล", "แบบประกันที่เหมาะกับคุณ", "HAPPY LIFE CLUB", "เคลม", "ชำระเงิน/ใบแจ้งเตือนชำระเบี้ย" })
            Assert.Contains(tile, screen);
        Assert.Contains($"#MyCarouselView ({banners.Count} items)", screen);
        Assert.Contains((string)banners[0]["Photo"], screen);
        Assert.Contains("== page: Hospital", app.Run("tap ค้นหาโรงพยาบาล"));
    }

    [Fact]
    public void A_tile_that_needs_a_log_in_opens_its_page_after_the_password_and_pin()
    {
        using var app = new FormsSession();

        Assert.Contains("== page: Claim", app.LogIn("เคลม"));
    }
}
