/*
 * Turns the next button into a jump to PrivilegeV3 by rewriting the navigation stack. A tap with
 * five or six pages stacked keeps the bottom two, swaps in PrivilegeV3 and pops this page; other
 * depths do nothing. A flag ignores taps while that navigation runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeStatusFalse : ContentPage
    {
        /// <summary>
        /// Cleared during a tap's navigation so repeat taps are dropped until it ends.
        /// </summary>
        bool FlagClick = true;
        public PrivilegeStatusFalse()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PrivilegeStatusfFalse", this, true, false, false);
            btNextPrivilege.Clicked += BtNextPrivilege_Clicked;
        }

        async void BtNextPrivilege_Clicked(System.Object sender, System.EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // For five pages, each pass removes index 2 (5-(2+1), then 4-(3-1)); the bound
                // re-reads the shrinking count, so two passes leave root, page 1 and this page.
                if (Navigation.NavigationStack.Count == 5)
                {
                    int n = 1;
                    for (int a = 2; a <= Navigation.NavigationStack.Count; a++)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - (a + n)]);
                        n -= 2;
                    }

                    Navigation.InsertPageBefore(new Views.HappyLifeClub.PrivilegeV3(), this);
                    await Navigation.PopAsync();
                }
                else if (Navigation.NavigationStack.Count == 6)
                {
                    // Starting n one higher hits index 2 three times, reaching the same three-page
                    // stack.
                    int n = 2;
                    for (int a = 2; a <= Navigation.NavigationStack.Count; a++)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - (a + n)]);
                        n -= 2;
                    }

                    Navigation.InsertPageBefore(new Views.HappyLifeClub.PrivilegeV3(), this);
                    await Navigation.PopAsync();
                }
                FlagClick = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
