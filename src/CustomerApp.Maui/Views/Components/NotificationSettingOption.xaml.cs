/*
 * Shows one notification setting row: a title, an on/off state, a choice from frequency options,
 * and loading and enabled flags, all as bindable properties. Checked, FrequencySelected,
 * FrequencyEnabled, Loading and Enabled bind two-way by default, so values set here flow back to
 * the source. Assigning Checked or FrequencySelected through its property setter stores the value
 * and then executes Command with SettingType as the parameter. This lets one command serve several
 * rows and tell them apart by that value. A tap handler focuses the named Picker.
 */
using System.Collections;
using System.Windows.Input;
using CustomerApp.Enums;
using CustomerApp.Models;

namespace CustomerApp.Views.Components;

public partial class NotificationSettingOption
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(NotificationSettingOption), null,
            BindingMode.OneWay);

    public static readonly BindableProperty CheckedProperty =
        BindableProperty.Create(nameof(Checked), typeof(bool), typeof(NotificationSettingOption), false, BindingMode.TwoWay);

    public static readonly BindableProperty FrequencyEnabledProperty =
        BindableProperty.Create(nameof(FrequencyEnabled), typeof(bool), typeof(NotificationSettingOption), true, BindingMode.TwoWay);

    /// <summary>
    /// These are the choices the frequency picker can offer, each as an ISelectable.
    /// </summary>
    public static readonly BindableProperty FrequencyOptionsProperty =
        BindableProperty.Create(nameof(FrequencyOptions), typeof(IEnumerable<ISelectable>),
            typeof(NotificationSettingOption), null, BindingMode.OneWay);

    public static readonly BindableProperty FrequencySelectedProperty = BindableProperty.Create(nameof(FrequencySelected),
        typeof(ISelectable), typeof(NotificationSettingOption), null, BindingMode.TwoWay);

    public static readonly BindableProperty LoadingProperty =
        BindableProperty.Create(nameof(Loading), typeof(bool), typeof(NotificationSettingOption), false, BindingMode.TwoWay);

    public static readonly BindableProperty EnabledProperty =
        BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(NotificationSettingOption), false, BindingMode.TwoWay);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
        typeof(ICommand), typeof(NotificationSettingOption), null, BindingMode.OneWay);

    /// <summary>
    /// This is the value passed to Command, identifying which setting this row changed.
    /// </summary>
    public static readonly BindableProperty SettingTypeProperty = BindableProperty.Create(nameof(SettingType),
        typeof(NotificationSettingType), typeof(NotificationSettingOption), null, BindingMode.OneWay);


    public NotificationSettingOption()
    {
        InitializeComponent();
    }

    #region Properties

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public bool Checked
    {
        get => (bool)GetValue(CheckedProperty);
        set
        {
            SetValue(CheckedProperty, value);
            // The command runs after SetValue, so it already sees the new Checked value. It runs
            // on every assignment through this setter, even one that repeats the current value,
            // and is skipped when Command is null.
            Command?.Execute(SettingType);
        }
    }

    public IEnumerable<ISelectable> FrequencyOptions
    {
        get => (IEnumerable<ISelectable>)GetValue(FrequencyOptionsProperty);
        set => SetValue(FrequencyOptionsProperty, value);
    }

    public object FrequencySelected
    {
        get => GetValue(FrequencySelectedProperty);
        set
        {
            SetValue(FrequencySelectedProperty, value);
            // Same order as Checked: the new selection is stored before the command is told about
            // it.
            Command?.Execute(SettingType);
        }
    }

    public bool FrequencyEnabled
    {
        get => (bool)GetValue(FrequencyEnabledProperty);
        set => SetValue(FrequencyEnabledProperty, value);
    }

    public bool Loading
    {
        get => (bool)GetValue(LoadingProperty);
        set => SetValue(LoadingProperty, value);
    }

    public bool Enabled
    {
        get => (bool)GetValue(EnabledProperty);
        set => SetValue(EnabledProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public NotificationSettingType SettingType
    {
        get => (NotificationSettingType)GetValue(SettingTypeProperty);
        set => SetValue(SettingTypeProperty, value);
    }

    #endregion
    #region EventHandlers

    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        // Focus is requested only while the Picker is enabled, so taps on a row with a disabled
        // picker do nothing.
        if (Picker.IsEnabled)
        {
            Picker.Focus();
        }
    }

    #endregion

}
