// Missing fields of the two list pages: the corporate colours their constructors read from the app resources.
using Xamarin.Forms;

namespace CustomerApp.Views.ElectronicDocument
{
    public partial class ListElectronicDocument
    {
        Color colorLORNEVIACorporateBlue, colorLORNEVIACorporateDarkBlue;
    }
}

namespace CustomerApp.Views.PersonalHistoryStatement
{
    public partial class ListPersonalHistoryStatement
    {
        Color colorLORNEVIACorporateBlue, colorLORNEVIACorporateDarkBlue;
    }
}
