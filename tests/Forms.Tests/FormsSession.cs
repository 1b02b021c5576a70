// Test helper: a fresh server stand-in on the one loopback port that the app keeps for the whole run, and the Forms app started from App on the device, past the first run's terms and tutorial.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CustomerApp;
using CustomerApp.Stubs;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class FormsSession : IDisposable
{
    public static readonly string Url = "http://127.0.0.1:" + FreePort();
    public readonly WebApplication Server = CustomerApp.Server.Server.Build(new string[0]);
    public readonly TextDevice Device;

    public FormsSession()
    {
        Server.Urls.Add(Url);
        Server.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("CUSTOMERAPP_SERVER", Url);
        Environment.SetEnvironmentVariable("CUSTOMERAPP_DATA", Directory.CreateTempSubdirectory().FullName);
        Device = FormsDevice.Start(() => new App());
        Run("show", "tap ยินยอม", "tap ข้าม");
    }

    /// <summary>Runs the commands in turn and returns what the last one printed.</summary>
    public string Run(params string[] commands)
    {
        var screen = "";
        foreach (var command in commands) screen = Device.Run(command);
        return screen;
    }

    /// <summary>Taps a tile or tab that needs a log-in and logs in through the popup and the PIN (setting it first for a customer who has none), past the privacy notice and the consent page where they show; returns the screen reached.</summary>
    public string LogIn(string tile, string user = "somchai", string password = "Happy@2024", string pin = "123456")
    {
        Run("tap " + tile, "type EnUser " + user, "type EnPass " + password, "tap CheckRole", "tap GdLogInClick");
        var screen = Run(pin.Select(d => "tap x" + d).ToArray());
        if (screen.Contains("popup: PopupLoginSettingPin")) screen = Run(new[] { "tap NextToLoginPin", "answer OK" }.Concat(pin.Select(d => "tap x" + d)).ToArray());
        if (screen.Contains("page: PopupTC")) screen = Run("tap ปิด");
        if (screen.Contains("page: ConsentLaunchPage")) screen = Run("tap consentList[0]/ยินยอม", "tap consentList[1]/ยินยอม", "tap submitBtn");
        return screen;
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose()
    {
        Device.Dispose();
        Server.StopAsync().GetAwaiter().GetResult();
    }
}
