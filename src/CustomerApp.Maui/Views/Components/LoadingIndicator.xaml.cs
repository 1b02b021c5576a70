/*
 * Declares an activity control whose only added state is a bindable description text.
 */
namespace CustomerApp.Views.Components;

public partial class LoadingIndicator
{
    /// <summary>
    /// Defaults to "Loading..." until a page sets another value. It binds one-way, so the control
    /// never writes it back.
    /// </summary>
    public static readonly BindableProperty LoadingDescriptionProperty = BindableProperty.Create(nameof(LoadingDescription), typeof(string), typeof(LoadingIndicator), "Loading...",
        BindingMode.OneWay);

    public string LoadingDescription
    {
        get => (string)GetValue(LoadingDescriptionProperty);
        set => SetValue(LoadingDescriptionProperty, value);
    }

    public LoadingIndicator()
    {
        InitializeComponent();
    }
}
