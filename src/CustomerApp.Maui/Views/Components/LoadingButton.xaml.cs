/*
 * Shows a button that, while IsBusy is true, is disabled and swaps its text and image for a fading
 * activity indicator and an optional loading label. Only IsBusy has a change callback. That
 * callback starts the async swap, which restores the content from ButtonText and ButtonImageSource
 * once busy ends. The Inner controls are named elements created by InitializeComponent in the XAML
 * partial.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using AsyncAwaitBestPractices;

namespace CustomerApp.Views.Components;

public partial class LoadingButton
{
    public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(LoadingButton), null, BindingMode.OneWay, propertyChanged: OnIsBusyChanged);
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(LoadingButton), null, BindingMode.OneWay);
    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(LoadingButton), null, BindingMode.OneWay);
    public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(nameof(ButtonStyle), typeof(Style), typeof(LoadingButton), null, BindingMode.OneWay);
    public static readonly BindableProperty LoadingTextProperty = BindableProperty.Create(nameof(LoadingText), typeof(string), typeof(LoadingButton), null, BindingMode.OneWay);
    public static readonly BindableProperty ButtonImageSourceProperty = BindableProperty.Create(nameof(ButtonImageSource), typeof(ImageSource), typeof(LoadingButton), null, BindingMode.OneWay);

    #region Properties

    public bool IsBusy
    {
        get => (bool)GetValue(IsBusyProperty);

        set => SetValue(IsBusyProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    public Style ButtonStyle
    {
        get => (Style)GetValue(ButtonStyleProperty);
        set => SetValue(ButtonStyleProperty, value);
    }

    public string LoadingText
    {
        get => (string)GetValue(LoadingTextProperty);
        set => SetValue(LoadingTextProperty, value);
    }

    /// <summary>
    /// Get or set this buttons' ImageSource property
    /// </summary>
    public ImageSource ButtonImageSource
    {
        get => (ImageSource)GetValue(ButtonImageSourceProperty);
        set => SetValue(ButtonImageSourceProperty, value);
    }


    #endregion
    #region Constructors

    public LoadingButton()
    {
        InitializeComponent();

        // This must run after InitializeComponent, which creates InnerActivityIndicator. A scale
        // of 0.5 draws it at half size inside the button.
        InnerActivityIndicator.Scale = .5;
    }

    #endregion
    #region Methods

    static void OnIsBusyChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is LoadingButton loadingButton && newvalue is bool isBusy)
        {
            // The property callback is synchronous, so the fade sequence is started without
            // awaiting and left to run through SafeFireAndForget.
            loadingButton.OnIsBusy(isBusy).SafeFireAndForget();
        }
    }

    async Task OnIsBusy(bool value)
    {
        if (value)
        {

            // Disabling comes first so the button cannot be pressed again while busy. The text and
            // image are then blanked, leaving only the indicator.
            InnerButton.IsEnabled = false;
            InnerButton.Text = " ";
            InnerButton.ImageSource = null;

            InnerActivityIndicator.IsVisible = true;
            await InnerActivityIndicator.FadeTo(1, 250);

            // The label shows only if its own Text has non-whitespace characters, and only after
            // the 250 ms fade-in has finished.
            InnerLoadingText.IsVisible = !string.IsNullOrWhiteSpace(InnerLoadingText.Text);
        }
        else
        {
            InnerButton.IsEnabled = true;
           // The button is re-enabled at once, but the text and image come back only after the
           // indicator has faded out.
           await InnerActivityIndicator.FadeTo(0, 250);
            InnerButton.Text = ButtonText;
            InnerButton.ImageSource = ButtonImageSource;

            InnerActivityIndicator.IsVisible = false;
            InnerLoadingText.IsVisible = false;
        }

        // This is set after the awaited fade in both branches, so spinning starts when the fade-in
        // ends and stops once the indicator is hidden.
        InnerActivityIndicator.IsRunning = value;
    }

    #endregion
}
