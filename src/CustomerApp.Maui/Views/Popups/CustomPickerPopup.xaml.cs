// The list CustomPicker shows: a tapped item, or the old one when closed, is the result; the caller pops the popup.
using CustomerApp.Models;

namespace CustomerApp.Views.Popups;

public partial class CustomPickerPopup
{
    private readonly TaskCompletionSource<ISelectable> _result = new();
    private readonly ISelectable _selected;

    public CustomPickerPopup(List<ISelectable> items, ISelectable selected)
    {
        InitializeComponent();
        _selected = selected;
        List.ItemsSource = items;
    }

    public Task<ISelectable> Result => _result.Task;

    private void Item_Tapped(object sender, TappedEventArgs e) => _result.TrySetResult((ISelectable)e.Parameter);

    protected override bool OnBackgroundClicked()
    {
        _result.TrySetResult(_selected);
        return false;
    }

    protected override bool OnBackButtonPressed()
    {
        _result.TrySetResult(_selected);
        return true;
    }
}
