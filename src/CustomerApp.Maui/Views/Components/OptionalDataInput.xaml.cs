// A free-text field with an error line under it (TodaysChargeCard hides the error when another answer is picked).
namespace CustomerApp.Views.Components;

public partial class OptionalDataInput : ContentView
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OptionalDataInput), null, BindingMode.TwoWay);
    public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(OptionalDataInput));
    public static readonly BindableProperty IsErrorVisibleProperty = BindableProperty.Create(nameof(IsErrorVisible), typeof(bool), typeof(OptionalDataInput));

    public OptionalDataInput() => InitializeComponent();

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string ErrorText
    {
        get => (string)GetValue(ErrorTextProperty);
        set => SetValue(ErrorTextProperty, value);
    }

    public bool IsErrorVisible
    {
        get => (bool)GetValue(IsErrorVisibleProperty);
        set => SetValue(IsErrorVisibleProperty, value);
    }
}
