/*
 * A Grid-based header control that exposes bindable light and bold header text, a go-back flag and
 * a back command for pages to bind. When OnBackClicked runs, it first invokes the plain
 * BackClicked delegate and then executes BackCommand, so both code-behind and view-model listeners
 * are notified.
 */
using System.Windows.Input;

namespace CustomerApp.Views.Components
{
    public partial class Header : Grid
    {
        /// <summary>
        /// A public delegate field rather than an event, so assigning it replaces any earlier
        /// handler; it runs before BackCommand.
        /// </summary>
        public Action BackClicked;
        /// <summary>
        /// TwoWay mode lets a bound source receive values that are set on the control itself.
        /// </summary>
        public static readonly BindableProperty LightHeaderProperty =
            BindableProperty.Create(
                nameof(LightHeader),
                typeof(string),
                typeof(Header),
                null,
                BindingMode.TwoWay);
        public static readonly BindableProperty BoldHeaderProperty =
            BindableProperty.Create(
                nameof(BoldHeader),
                typeof(string),
                typeof(Header),
                null,
                BindingMode.TwoWay);
        public static readonly BindableProperty CanGoBackProperty =
            BindableProperty.Create(
                nameof(CanGoBack),
                typeof(bool),
                typeof(Header),
                null,
                BindingMode.TwoWay);
        public static readonly BindableProperty BackCommandProperty =
            BindableProperty.Create(
                        "Command",
                        typeof(ICommand),
                        typeof(LoadingButton),
                        null,
                        BindingMode.TwoWay);

        /// <summary>
        /// The CLR wrappers read and write through the bindable store, so bindings, styles and code
        /// all see one value.
        /// </summary>
        public string LightHeader
        {
            get => (string)GetValue(LightHeaderProperty);
            set => SetValue(LightHeaderProperty, value);
        }
        public string BoldHeader
        {
            get => (string)GetValue(BoldHeaderProperty);
            set => SetValue(BoldHeaderProperty, value);
        }
        public bool CanGoBack
        {
            get => (bool)GetValue(CanGoBackProperty);
            set => SetValue(CanGoBackProperty, value);
        }
        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public Header()
        {
            // Loads the companion XAML; it must run before any named child element is used.
            InitializeComponent();
        }

        /// <summary>
        /// Both callbacks are optional, so with neither set the click does nothing; Execute gets
        /// null, so the command receives no parameter.
        /// </summary>
        private void OnBackClicked(object sender, EventArgs e)
        {
            BackClicked?.Invoke();
            BackCommand?.Execute(null);
        }
    }
}
