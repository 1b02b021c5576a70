/*
 * Makes a text span tappable. Setting a non-null Command attaches a single primary-button tap
 * recognizer, and each tap executes the current Command with CommandParameter.
 */
using System.Windows.Input;

namespace CustomerApp.Controls
{
    /// <summary>
    /// A customiesd span/hyperlink that uses a bindable command
    /// </summary>
    public class HyperlinkSpan : Span
    {
        /// <summary>
        /// Changing this property calls OnCommandChanged, which attaches the tap recognizer.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(HyperlinkSpan),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnCommandChanged);

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: nameof(CommandParameter),
            returnType: typeof(object),
            declaringType: typeof(HyperlinkSpan),
            defaultBindingMode: BindingMode.TwoWay);

        public object CommandParameter
        {
            get => (object) GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// A null new value leaves any existing recognizer in place; taps then do nothing, because
        /// the handler uses Command?.
        /// </summary>
        static void OnCommandChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var span = bindable as HyperlinkSpan;

            if (span != null && newvalue != null)
                span.AddGestureRecognizers();
        }

        /// <summary>
        /// Set once; this stops a second recognizer from being added when Command changes again.
        /// </summary>
        private TapGestureRecognizer _tapGestureRecognizer;

        void AddGestureRecognizers()
        {
            if (_tapGestureRecognizer != null)
                return;

            // Primary = Left Click
            // Secondary = Right Click
            // Tertiary = Middle Click
            TapGestureRecognizer tapGestureRecognizer = new() {Buttons = ButtonsMask.Primary};
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            GestureRecognizers.Add(tapGestureRecognizer);
            _tapGestureRecognizer = tapGestureRecognizer;
        }

        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // Reads Command at tap time, so a replaced command takes effect without a new
            // recognizer. CanExecute is not checked.
            Command?.Execute(CommandParameter);
        }
    }
}
