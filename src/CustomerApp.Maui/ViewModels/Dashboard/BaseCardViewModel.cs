/*
 * Gives the dashboard card view models an observable base and a check for internet access.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CustomerApp.ViewModels.Dashboard;

public partial class BaseCardViewModel : ObservableObject
{
    protected bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
}
