/*
 * Code-behind for a popup that closes itself when its log-in area, its close button or its
 * background is tapped, and that can dial a fixed number. Tapping the log-in area sets FlagPass to
 * true before popping, so after closing, FlagPass tells that path apart from the other close
 * paths, which leave it false.
 */
using CustomerApp.PublicClass;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCondition
    {
        #region Declaration
        /// <summary>
        /// Blocks repeated taps while a log-in pop is in progress.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Starts true, so platforms other than Android place the call without a permission check.
        /// </summary>
        private bool permisStatus = true;
        public bool FlagPass { get; set; }
        #endregion

        #region Constructor
        public PopupCondition()
        {
            InitializeComponent();
            var reg = new TapGestureRecognizer();
            reg.Tapped += BtnCallPhone_Clicked;
            FlagPass = false;
            GdLogInClick.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        // Cleared before awaiting the pop so that taps during the close are
                        // ignored, then restored afterwards.
                        FlagClick = false;
                        FlagPass = true;
                        await Navigation.PopPopupAsync();
                        FlagClick = true;
                    }
                })
            });
        }
        #endregion

        #region Event
        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            string tel = PhonewordTranslator.ToNumber("020000000");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform == "Android")
                {
                    permisStatus = await CheckAllowPermissions.CheckStatus(Permission.Phone);
                }
                if (permisStatus)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();
                    // No call is placed when no IDialer implementation is registered.
                    if (dialer != null) dialer.makeCall(tel);
                }
            }
        }
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Popup畫面上，點擊，關閉Popup
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false stops the popup from also closing itself, since CloseAllPopup
            // already pops it.
            return false;
        }
        #endregion

        #region Method
        /// <summary>
        /// 關閉 Popup
        /// </summary>
        private async void CloseAllPopup()
        {
            await Navigation.PopPopupAsync();
        }
        #endregion
    }
}
