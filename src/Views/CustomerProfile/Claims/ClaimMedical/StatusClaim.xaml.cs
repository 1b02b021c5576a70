/*
 * Code-behind for a Xamarin.Forms page whose constructor does nothing beyond building its
 * XAML-declared layout.
 */
using CustomerApp.Controls;
using CustomerApp.ViewModels.CustomerProfile.Claim.ClaimMedical;
using CustomerApp.ViewModels.CustomerProfile.Club;
using CustomerApp.Views.CustomerProfile.Claims.ClaimMedical.MultiClaim;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusClaim : ContentPage
    {
        StatusClaimViewModel viewmodel;
        public StatusClaim()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // call.
            InitializeComponent();
            
        }
     
    }
}
