/*
 * Vehicle tab page that keeps a carousel and the view model's selected vehicle in step. Scrolling
 * reports the new centre index to the view model, and the view model's scroll event moves the
 * carousel back to an index. A main grid resize or a change in the bound IsCurrentVehicleLoaded
 * re-measures the scroll view and re-lays out the refresh view.
 */
using System;
using System.Threading.Tasks;
using CustomerApp.ViewModels;

namespace CustomerApp.Views;

public partial class MyCarPage : BaseTabPage, ITabPage
{

    /// <summary>
    /// Last centre index passed on, starting at 0. Because of that start value, a first scroll that
    /// settles on item 0 sends nothing.
    /// </summary>
    private int _index;
    private readonly MyCarViewModel _viewModel;
    public static readonly BindableProperty CurrentVehicleLoadedProperty = BindableProperty.Create(
        nameof(Title),
        typeof(bool),
        typeof(MyCarPage),
        null,
        BindingMode.OneWay,
        propertyChanged: OnCurrentVehicleLoaded);
    public bool CurrentVehicleLoaded { get; set; }
    
    public ImageSource SelectedImageSource { get; }
    public ImageSource UnSelectedImageSource { get; }

    public MyCarPage(MyCarViewModel vm)
    {
        this.SelectedImageSource = ImageSource.FromFile("mycar_icon_filled_grey.png");
        this.UnSelectedImageSource = ImageSource.FromFile("mycar_icon_grey.png");
        InitializeComponent();
        this.BindingContext = _viewModel = vm;
        this.IconImageSource = UnSelectedImageSource;
        MainGrid.SizeChanged += MainGrid_SizeChanged;
        vm.VehicleInfoScrollToEvent += VehicleInfo_ScrollToEvent;
        // Binding IsCurrentVehicleLoaded here means its change callback triggers a resize.
        SetBinding(CurrentVehicleLoadedProperty, new Binding("IsCurrentVehicleLoaded"));
    }

    private void VehicleInfo_ScrollToEvent(object sender, int index)
    {
        carouselCollectionView.ScrollTo(index, position: ScrollToPosition.Center, animate: false);
    }

    private void MainGrid_SizeChanged(object sender, EventArgs e)
    {
        ResizeScrollView();
    }

    private void ResizeScrollView()
    {
        ScrollView?.InvalidateMeasure();
        RefreshView.ForceLayout();
    }

    private void ItemsView_OnScrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        if (_index == e.CenterItemIndex)
            return;

        _index = e.CenterItemIndex;
        // Runs off the UI thread, so the scroll handler does not wait for the view model.
        Task.Run(() => _viewModel.SetSelectedVehicleInfo(_index));
    }

    private static void OnCurrentVehicleLoaded(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is MyCarPage page)
        {
            page.ResizeScrollView();
        }
    }
}
