/*
 * Shows a popup listing phone numbers as tappable labels. Tapping a number converts it with
 * PhonewordTranslator, checks the phone permission on Android, asks the platform IDialer to call
 * it, and then closes the popup. The close button and a tap on the background close it the same
 * way.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using CustomerApp.PublicClass;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    public partial class PopupChooseTelNumber : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Both constructors set this to false, and nothing in this class sets it to true.
        /// </summary>
        public bool FlagPass { get; set; }
        private bool FlagClick= true;

        public PopupChooseTelNumber()
        {
            InitializeComponent();

            FlagPass = false;
        }

        /// <summary>
        /// Stays true on platforms other than Android, so only Android makes dialing depend on a
        /// permission check, which updates this field on every tap.
        /// </summary>
        private bool permisStatus = true;

        /// <summary>
        /// Each string becomes one label. The shown text is trimmed and has its spaces turned into
        /// hyphens, so "02 123 4567" displays as "02-123-4567", while dialing uses the trimmed
        /// original.
        /// </summary>
        public PopupChooseTelNumber(string[] number)
        {
            FlagClick = true;
            permisStatus = true;
            InitializeComponent();
            mainTel.Children.Clear();
            foreach (var items in number)
            {
                Label label = new Label
                {
                    Text = items.Trim().Replace(" ", "-"),
                    TextColor = Color.Gray,
                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                    FontSize = 24,
                    Margin = new Thickness { Top = 5, Bottom = 5 },
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += async (s, e) =>
                {
                    // When the conversion yields a blank number, dialing is skipped, but the popup
                    // still closes.
                    string tel = PhonewordTranslator.ToNumber(items.Trim());
                    if (!string.IsNullOrWhiteSpace(tel))
                    {
                        if (Device.RuntimePlatform == "Android")
                        {
                            var status = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                            permisStatus = status;
                        }
                        if (permisStatus)
                        {
                            var dialer = DependencyService.Get<IDialer>();
                            // Get returns null when no platform implementation of IDialer is
                            // registered; in that case no call is made.
                            if (dialer != null)
                                dialer.makeCall(tel);
                        }
                    }

                    // Runs after every tap, whether or not a call was placed.
                    CloseAllPopup();
                };
                label.GestureRecognizers.Add(tap);
                mainTel.Children.Add(label);
            }
            FlagPass = false;
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false means the plugin does not close the popup itself; CloseAllPopup does
            // the pop.
            return false;
        }

        /// <summary>
        /// Pops a single popup, the topmost one on the popup stack, which is this page while it is
        /// the one shown.
        /// </summary>
        private async void CloseAllPopup()
        {
            await this.Navigation.PopPopupAsync();
        }
    }
}
