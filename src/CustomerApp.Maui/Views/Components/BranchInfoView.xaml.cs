// The branch card on the Branches map: the selected branch's name (tapped to expand), address and services.
namespace CustomerApp.Views.Components;

public partial class BranchInfoView : ContentView
{
    public BranchInfoView()
    {
        InitializeComponent();
    }

    public Action? OnExpandTapped { get; set; }

    public ScrollView ScrollView => Scroller;

    public double FirstSectionHeight => HeadingSection.Height;

    public double SecondSectionHeight => DetailSection.Height;

    public bool IsExpanded { get; set; }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        IsVisible = BindingContext is not null;
    }

    private void Heading_Tapped(object? sender, TappedEventArgs e) => OnExpandTapped?.Invoke();
}
