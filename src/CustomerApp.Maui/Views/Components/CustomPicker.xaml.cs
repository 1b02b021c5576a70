/*
 * A label that shows either the selected item's display value or the title, and opens a popup list
 * when tapped or focused. A tap or a Focus call runs HandleTapped, which copies ItemsSource into a
 * cached list, pushes a CustomPickerPopup with that list and the current selection, awaits its
 * result, pops it and stores the result through UpdateSelectedItem. The _isExecuting flag keeps a
 * second popup from opening while one is shown, and changing ItemsSource clears the cache so the
 * next tap rebuilds it.
 */
using AsyncAwaitBestPractices;
using CustomerApp.Models;
using CustomerApp.Views.Popups;
using Mopups.Interfaces;
using Mopups.Services;

namespace CustomerApp.Views.Components;

public partial class CustomPicker : Label
{
	/// <summary>
	/// Two-way, so a choice made in the popup flows back to the bound source; a change from either
	/// side refreshes Text.
	/// </summary>
	public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(ISelectable), typeof(CustomPicker), propertyChanged: OnSelectedItemChanged, defaultBindingMode: BindingMode.TwoWay);

	public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<ISelectable>), typeof(CustomPicker), propertyChanged: OnItemsSourceChanged, defaultBindingMode: BindingMode.OneWay);

	public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomPicker), propertyChanged: OnTitlePropertyChanged, defaultBindingMode: BindingMode.OneWay);

	public ISelectable SelectedItem
	{
		get => (ISelectable)GetValue(SelectedItemProperty);
		set => SetValue(SelectedItemProperty, value);
	}

	public IEnumerable<ISelectable> ItemsSource
	{
		get => (IEnumerable<ISelectable>)GetValue(ItemsSourceProperty);
		set => SetValue(ItemsSourceProperty, value);
	}

	public string Title
	{
		get => (string)GetValue(TitleProperty);
		set => SetValue(TitleProperty, value);
	}

	/// <summary>
	/// Snapshot of ItemsSource handed to the popup; null means it is rebuilt on the next tap.
	/// </summary>
	private List<ISelectable> _items;

	/// <summary>
	/// Stays set the whole time a popup is open, including while its result is awaited.
	/// </summary>
	private bool _isExecuting;

	private readonly IPopupNavigation _popupNavigation = MopupService.Instance;

	public CustomPicker()
	{
		InitializeComponent();
		
		var tappedGesture = new TapGestureRecognizer();
		tappedGesture.Tapped += TappedGesture_Tapped;
        GestureRecognizers.Add(tappedGesture);
	}

	public new void Focus()
	{
        base.Focus();

        HandleTapped().SafeFireAndForget();
	}

    private void TappedGesture_Tapped(object sender, TappedEventArgs e)
    {
        HandleTapped().SafeFireAndForget();
    }

    private async Task HandleTapped()
    {
        if (!IsEnabled)
        {
            return;
        }
        if (ItemsSource == null)
        {
            return;
        }
        if (_isExecuting)
        {
            return;
        }

        _isExecuting = true;
        // The finally block clears the flag even if pushing or awaiting the popup throws, so the
        // picker can open again.
        try
        {
            if (_items == null)
            {
                _items = ItemsSource.ToList();
            }

            var page = new CustomPickerPopup(_items, SelectedItem);

            await _popupNavigation.PushAsync(page);

            // Completes once the popup yields a result; a null result clears the selection and
            // shows the title again.
            var result = await page.Result;

            await _popupNavigation.PopAsync();

            UpdateSelectedItem(result);
        }
        finally
        {
            _isExecuting = false;
        }
    }

	private void UpdateSelectedItem(ISelectable newValue)
	{
		SelectedItem = newValue;
		if(newValue == null)
		{
			Text = Title;
		}
		else
		{
			Text = newValue.DisplayValue;
		}
	}
	
	private static void OnTitlePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		if(bindable is CustomPicker customPicker)
		{
			customPicker.Text = newvalue as string;
		}
	}

    private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CustomPicker customPicker)
        {
			customPicker._items = null;
        }
    }
	
	private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if(bindable is CustomPicker customPicker)
		{
			customPicker.UpdateSelectedItem(newValue as ISelectable);    
		}
	}
}
