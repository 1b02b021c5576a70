/*
 * A popup whose confirm button opens the login navigation flow tagged "InsuranceRegister", and
 * whose close icon pops every open popup. Both handlers share the FlagClick bool. It is cleared
 * before each awaited call and restored afterwards, so taps arriving mid-navigation are ignored.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceRegisterPopup 
    {
        bool FlagClick = true;

        public InsuranceRegisterPopup()
        {
            InitializeComponent();

            // Only Android tablets get the 80-unit side margins; every other device keeps the
            // grid's margin from XAML.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
                grid.Margin = new Thickness(80, 0, 80, 0);

            // ตกลง
            btnClick.Clicked += BtnClick_ClickedAsync;

            // ปิดหน้าต่าง
            btClose.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PopAllPopupAsync();
                        FlagClick = true;
                    }
                }),
            });
        }

        private async void BtnClick_ClickedAsync(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;

                PublicClass.FunctionLogin function = new PublicClass.FunctionLogin();
                // Awaiting here keeps FlagClick false until the login navigation call completes,
                // which blocks a second login screen from a double tap.
                await function.ShowNavigationLoginAsync(Navigation, "InsuranceRegister");

                FlagClick = true;
            }

        }
    }
}
