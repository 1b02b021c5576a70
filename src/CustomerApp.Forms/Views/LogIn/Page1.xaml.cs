/*
 * Code-behind for a content page whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page1 : ContentPage
    {        
        public Page1()
        {
            InitializeComponent();
        }
    }
}
