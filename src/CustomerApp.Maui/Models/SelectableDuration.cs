/*
 * Holds a duration value with a generated IsSelected property that notifies bindings when toggled.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CustomerApp.Models;

public partial class SelectableDuration : ObservableObject
{
    public int Duration { get; set; }

    [ObservableProperty]
    private bool _isSelected;
}
