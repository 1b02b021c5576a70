// A registration field; UpdateRegistrationPage sets the keyboard of the Entry it wraps.
namespace CustomerApp.Views.Components;

public partial class RegistrationInput : ContentView
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RegistrationInput), null, BindingMode.TwoWay);

    public RegistrationInput() => InitializeComponent();

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Entry Entry => InnerEntry;
}
