// Test helper: a fresh server stand-in on one loopback port for the run, and the MAUI app started through MainApplication and MainActivity on the device, past the first run's terms.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Android.Runtime;
using CustomerApp.Stubs;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Maui.Tests;

public sealed class MauiSession : IDisposable
{
    public static readonly string Url = "http://127.0.0.1:" + FreePort();
    public readonly WebApplication Server = CustomerApp.Server.Server.Build(new string[0]);
    public TextDevice Device;

    public MauiSession(bool acceptTerms = true)
    {
        Server.Urls.Add(Url);
        Server.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("CUSTOMERAPP_SERVER", Url);
        Environment.SetEnvironmentVariable("CUSTOMERAPP_DATA", Directory.CreateTempSubdirectory().FullName);
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset(); // the app's messenger is static: earlier sessions' view models stop listening
        Device = MauiDevice.Start(() => new CustomerApp.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer), () => new CustomerApp.MainActivity());
        Run("show");
        if (acceptTerms) Run("tap I accept the terms", "tap Continue");
    }

    /// <summary>Closes the app and starts it again on the same phone data, as reopening it does; returns the first screen.</summary>
    public string Restart()
    {
        Device.Dispose();
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        Device = MauiDevice.Start(() => new CustomerApp.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer), () => new CustomerApp.MainActivity());
        return Run("show");
    }

    /// <summary>Runs the commands in turn and returns what the last one printed.</summary>
    public string Run(params string[] commands)
    {
        var screen = "";
        foreach (var command in commands) screen = Device.Run(command);
        return screen;
    }

    /// <summary>The dealer's data as the server stand-in holds it now (`GET /_stub/dealer`).</summary>
    public static JsonObject Dealer() => JsonNode.Parse(new HttpClient().GetStringAsync(Url + "/_stub/dealer").Result)!.AsObject();

    /// <summary>Logs in from the Log in tab, as the keyboard's Done does after the password; returns the screen reached.</summary>
    public string LogIn(string user = "alex@example.com", string password = "Drive#2024") =>
        Run("tap Log in", "tap Get started", "type UsernameEntry " + user, "type PasswordEntry " + password);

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
