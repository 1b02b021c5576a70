// Confirming a prompted service: AddAServiceViewModel sends the rounded mileage, the day and the booking-prompt source.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using CustomerApp.Enums;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Services.GatewayService;
using CustomerApp.Services.NavigationService;
using CustomerApp.ViewModels;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Xunit;

namespace Maui.Tests;

public class AddAServiceTests
{
    [Fact]
    public async Task Confirmed_service_is_sent_with_rounded_mileage_and_booking_prompt_source()
    {
        var vehicleId = Guid.NewGuid();
        var purchase = new Purchase { VehicleId = vehicleId, Servicing = new Servicing { LastServiceMileage = 12000, LastServiceDate = new DateTime(2024, 1, 5) } };
        var gateway = Fake<IGatewayService>.Create(new()
        {
            ["GetCachedVehiclePurchase"] = _ => purchase,
            ["AddAService"] = _ => Task.FromResult(new Status(true)),
        });
        var online = Fake<IConnectivity>.Create(new() { ["get_NetworkAccess"] = _ => NetworkAccess.Internet });
        var vm = new AddAServiceViewModel(Fake<INavigationService>.Create(new()), Fake<IPreferences>.Create(new()), gateway, new WeakReferenceMessenger(), online);

        vm.Prepare(new AddAService { VehicleId = vehicleId, ServiceDate = new DateTime(2025, 3, 2, 15, 30, 0), ServiceType = AddServiceType.ConfirmService });
        vm.Mileage = 12345.5;
        await vm.SubmitCommand.ExecuteAsync(null);

        var sent = Assert.Single(((Fake<IGatewayService>)(object)gateway).Calls, c => c.Name == "AddAService").Args;
        Assert.Equal(new object[] { vehicleId, new DateTime(2025, 3, 2), "12346", VehicleServiceHistorySource.BookingPrompt }, sent);
    }
}

public class Fake<T> : DispatchProxy where T : class
{
    public List<(string Name, object?[] Args)> Calls { get; } = new();
    private Dictionary<string, Func<object?[], object?>> _answers = new();

    public static T Create(Dictionary<string, Func<object?[], object?>> answers)
    {
        var proxy = Create<T, Fake<T>>();
        ((Fake<T>)(object)proxy)._answers = answers;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        Calls.Add((method!.Name, args ?? Array.Empty<object?>()));
        if (_answers.TryGetValue(method.Name, out var answer))
            return answer(args!);
        var type = method.ReturnType;
        if (type == typeof(Task))
            return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0])
                .Invoke(null, new[] { Default(type.GetGenericArguments()[0]) });
        return Default(type);
    }

    private static object? Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
}
