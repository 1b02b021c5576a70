using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PopupNavigation = Rg.Plugins.Popup.Services.PopupNavigation;
using CustomerApp.Model.ElectronicDocument;

namespace CustomerApp.Views.ElectronicDocument
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPopup : PopupPage
    {
        public FilterPopup(FilterElectronicDocument dataObjects)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the popup stays open until it is
        /// closed from code.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Prevent hiding
            return true;
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup
            return false;
        }
    }
}
