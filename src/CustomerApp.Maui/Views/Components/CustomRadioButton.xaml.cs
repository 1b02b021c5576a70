/*
 * A content view whose code-behind only declares bindable IsChecked, command and command parameter
 * properties for its XAML and callers to bind to.
 */
using System.Windows.Input;

namespace CustomerApp.Views.Components;

public partial class CustomRadioButton : ContentView
{
    public CustomRadioButton()
    {
        InitializeComponent();
    }

    public ICommand IsCheckedCommand
    {
        get => (ICommand)GetValue(IsCheckedCommandProperty);
        set => SetValue(IsCheckedCommandProperty, value);
    }

    public object IsCheckedCommandParameter
    {
        get => GetValue(IsCheckedCommandParameterProperty);
        set => SetValue(IsCheckedCommandParameterProperty, value);
    }

    public bool IsChecked 
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    /// <summary>
    /// Defaults to false and binds two-way, so a check made in the view is written back to the
    /// source.
    /// </summary>
    public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), default(bool), BindingMode.TwoWay);

    /// <summary>
    /// Has no default command and stays null until bound.
    /// </summary>
    public static readonly BindableProperty IsCheckedCommandProperty =
            BindableProperty.Create(nameof(IsCheckedCommand), typeof(ICommand), typeof(RadioButton), null);

    public static readonly BindableProperty IsCheckedCommandParameterProperty =
            BindableProperty.Create(nameof(IsCheckedCommandParameter), typeof(object), typeof(RadioButton), null, BindingMode.TwoWay);
}
