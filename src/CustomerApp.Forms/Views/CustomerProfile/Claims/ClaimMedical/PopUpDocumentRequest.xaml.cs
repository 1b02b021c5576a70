// Missing page PopUpDocumentRequest (DetailClaim opens it): lists the documents a claim still needs.
using System;
using CustomerApp.Model;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    public partial class PopUpDocumentRequest : PopupPage
    {
        public PopUpDocumentRequest(DetailClaim_DocumentRequestModel[] documents)
        {
            InitializeComponent();
            foreach (var doc in documents ?? new DetailClaim_DocumentRequestModel[0])
                StkDocument.Children.Add(new Label { Text = "- " + doc.documentName });
        }

        async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
