// Start example of the MAUI app, as Android does: it creates MainApplication and MainActivity; commands on stdin, screens on stdout.
using System;
using Android.Runtime;
using CustomerApp.Stubs;

MauiDevice.Start(() => new CustomerApp.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer), () => new CustomerApp.MainActivity()).RunConsole();
