/*
 * Shows a charge location's details in a view with a heading and five further sections, and
 * exposes the section heights and the inner scroller to the code that hosts it. The host supplies
 * the button text, style and command through bindable properties, and an expand callback through
 * OnExpandTapped. Setting IsExpanded only rotates the arrow image. Tap handlers for the phone
 * number, directions and email each read the tapped item's command parameter and hand it to the
 * platform dialer, map or email composer.
 */
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CustomerApp.Helpers;
using CustomerApp.ViewModels.Charge;

namespace CustomerApp.Views.Charge
{
    public partial class ChargeLocationInfoView: ContentView
    {
        /// <summary>
        /// Parameterless callback type for OnExpandTapped; the tap handler only invokes it and
        /// never changes IsExpanded itself.
        /// </summary>
        public delegate void ClickExpandDelegate();
        
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(
            "ButtonText", typeof(string), typeof(ChargeLocationInfoView));
        public string? ButtonText
        {
            get => (string?)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }
        
        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(
            "ButtonStyle", typeof(Style), typeof(ChargeLocationInfoView));
        public Style? ButtonStyle
        {
            get => (Style?)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }
        
        public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(
            "ButtonCommand", typeof(System.Windows.Input.ICommand), typeof(ChargeLocationInfoView));
        public System.Windows.Input.ICommand? ButtonCommand
        {
            get => (System.Windows.Input.ICommand?)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public ClickExpandDelegate? OnExpandTapped { get; set; }

        public ChargeLocationInfoView()
        {
            InitializeComponent();
        }

        public ScrollView ScrollView => Scroller;

        public double FirstSectionHeight => HeadingSection.Height;
        /// <summary>
        /// Sum of the five sections below the heading, read from their current rendered heights;
        /// before layout MAUI reports -1 for each Height, so the value is only meaningful once the
        /// view has been laid out.
        /// </summary>
        public double RemainingSectionHeight => ImageSection.Height + ChargeSection.Height + HelpSection.Height + OpeningTimesSection.Height  + BookSection.Height;
        
        private bool _isExpanded;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // The field is stored before the animation starts because RotateArrow reads
                // IsExpanded to pick 180 or 0 degrees; the rotation is not awaited, so the setter
                // returns at once.
                _isExpanded = value;
                RotateArrow().SafeFireAndForget();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // New bound data can change the content size, so the scroller is asked to measure
            // again.
            ScrollView?.InvalidateMeasure();
        }

        private async Task RotateArrow() => await ArrowImage.RotateTo(IsExpanded ? 180 : 0, 300, Easing.SinIn);

        private void TapGestureRecognizer_OnTapped(object? sender, TappedEventArgs e) => OnExpandTapped?.Invoke();

        internal void SetScrollViewPadding(Thickness thickness)
        {
            // Padding is assigned before the remeasure so the new measurement includes it.
            ScrollView.Padding = thickness;
            ScrollView?.InvalidateMeasure();
        }

        private void ContactNumber_Tapped(object? sender, TappedEventArgs e)
        {
            try
            {
                // Only a string parameter is dialled; anything else is ignored, and exceptions
                // thrown by the dialer are swallowed.
                if (e.Parameter is string number)
                    PhoneDialer.Open(number);
            }
            catch (Exception)
            {
                // ignore ex
            }
        }
        
        private void GetDirections_Tapped(object? sender, TappedEventArgs e)
        {
            try
            {
                if (e.Parameter is string direction)
                {
                    // The whole parameter goes into PostalCode alone, so the map app looks up that
                    // text; failures inside the unawaited open are not caught by this try block.
                    var placeMark = new Placemark() { PostalCode = direction };
                    Map.Default.OpenAsync(placeMark).SafeFireAndForget();
                }
            }
            catch (Exception)
            {
                // ignore ex
            }
        }

        private void EmailHelp_Tapped(object? sender, TappedEventArgs e)
        {
            try
            {
                if (e.Parameter is string email)
                {
                    // The message goes to the single tapped address with a fixed subject, and
                    // composing is not awaited.
                    var message = new EmailMessage()
                    {
                        To = new List<string>() { email },
                        Subject = "Charge Help"
                    };

                    Email.Default.ComposeAsync(message).SafeFireAndForget();
                }
            }
            catch (Exception)
            {
                // ignore ex
            }
        }

        private void InnerButton_OnClicked(object? sender, EventArgs e)
        {
            // The command receives the view model's ChargeLocation rather than the view model;
            // nothing runs if the binding context is another type or no command is set.
            if (BindingContext is ChargeLocationViewModel locationViewModel)
            {
                ButtonCommand?.Execute(locationViewModel.ChargeLocation);
            }
        }
    }
}
