/*
 * An underlined, link-coloured label that runs a bindable command with a bindable parameter when
 * tapped with the primary button, doing nothing while the control is disabled.
 */
using System.Windows.Input;
using CustomerApp.Helpers;

namespace CustomerApp.Controls
{
    public class Hyperlink : Label
    {
        public Hyperlink()
        {
            TextDecorations = TextDecorations.Underline;
            // The colour is read once from the app resources at construction, so a TextColor set
            // afterwards replaces it.
            var hyperLinkTextColor = ResourceHelper.Get<Color>("LinkTextBlue");
            TextColor = hyperLinkTextColor;

            // Restricting to the primary button means other mouse buttons do not fire Tapped.
            TapGestureRecognizer tapGestureRecognizer = new() {Buttons = ButtonsMask.Primary};
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(Hyperlink),
            defaultBindingMode: BindingMode.TwoWay);

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: nameof(CommandParameter),
            returnType: typeof(object),
            declaringType: typeof(Hyperlink),
            defaultBindingMode: BindingMode.TwoWay);

        public object CommandParameter
        {
            get => (object) GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // IsEnabled is the only gate here; the command's CanExecute is not consulted.
            if (IsEnabled)
            {
                // With no command bound, Command is null and the tap is silently ignored.
                Command?.Execute(CommandParameter);
            }
        }
    }
}
