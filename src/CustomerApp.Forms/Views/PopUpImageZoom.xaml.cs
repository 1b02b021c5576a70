/*
 * Shows one image in a popup and attaches pan and pinch recognizers to it. The image is loaded
 * from a URL only when the constructor receives a HomeViewModel. Tapping the close button or the
 * background pops every open popup, not just this one.
 */
using System;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    public partial class PopUpImageZoom : PopupPage
    {
        public PopUpImageZoom(object contentView)
        {
            InitializeComponent();

            // Any other argument type leaves the image with no source. A null or relative ImageUrl
            // makes the Uri constructor throw.
            if (contentView is CustomerApp.Model.HomeViewModel model)
            {
                DisPlay.Source = ImageSource.FromUri(new Uri(model.ImageUrl));
            }

            // Both recognizers go on the same image view, so pan updates reach MovePicture and
            // pinch updates reach ZoomPicture.
            var _tapGestureRecognizer = new PanGestureRecognizer();
            _tapGestureRecognizer.PanUpdated += MovePicture;

            DisPlay.GestureRecognizers.Add(_tapGestureRecognizer);

            var _pinchGestureRecognizer = new PinchGestureRecognizer();
            _pinchGestureRecognizer.PinchUpdated += ZoomPicture; 
            DisPlay.GestureRecognizers.Add(_pinchGestureRecognizer);
        }

        private double _x;
        private double _y;

        private double _scale = 1;
        private double _xGestureStart;
        private double _yGestureStart;
        void MovePicture(object sender, PanUpdatedEventArgs e)
        {
        }
        void ZoomPicture(object sender, PinchGestureUpdatedEventArgs e)
        {
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false stops the popup library from closing only this page itself, so
            // closing goes through CloseAllPopup instead.
            return false;
        }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its errors.
        /// </summary>
        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }
    }
}
