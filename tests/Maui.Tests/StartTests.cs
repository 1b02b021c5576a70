// Issue 6: the MAUI app, started through MainApplication and MainActivity on the device, shows the terms on a first run, then the tabs.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using CustomerApp.Stubs;
using Xunit;

namespace Maui.Tests;

public class StartTests
{
    [Fact]
    public async Task First_run_shows_the_terms_and_once_they_are_accepted_the_tabs()
    {
        var server = CustomerApp.Server.Server.Build(new string[0]);
        server.Urls.Add("http://127.0.0.1:0");
        await server.StartAsync();
        Environment.SetEnvironmentVariable("CUSTOMERAPP_SERVER", server.Urls.First());
        Environment.SetEnvironmentVariable("CUSTOMERAPP_DATA", Directory.CreateTempSubdirectory().FullName);
        using var device = MauiDevice.Start(() => new CustomerApp.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer), () => new CustomerApp.MainActivity());

        Assert.Contains("TermsPage", device.Run("show"));
        Assert.DoesNotContain("Tab [tap]", device.Run("show"));
        device.Run("tap I accept the terms");
        var screen = device.Run("tap Continue");

        foreach (var tab in new[] { "Log in", "Search", "Branches", "Discover more" }) Assert.Contains($"Tab [tap] \"{tab}\"", screen);
        Assert.DoesNotContain("TermsPage", screen);
        await server.StopAsync();
    }
}
