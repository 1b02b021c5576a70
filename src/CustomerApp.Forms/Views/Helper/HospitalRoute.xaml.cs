/*
 * Declares a content page in the helper views namespace whose only constructor takes no arguments
 * and runs no setup code.
 */
using Xamarin.Forms;
using CustomerApp.Model;
using CustomerApp.Controls;
using CustomerApp.PublicClass;
using CustomerApp.Controller;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.Helper
{
    public partial class HospitalRoute : ContentPage
    {
        public HospitalRoute()
        {
        }
    }
}
