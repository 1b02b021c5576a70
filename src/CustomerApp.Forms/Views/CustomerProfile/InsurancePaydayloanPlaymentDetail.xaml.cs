/*
 * Builds a page with a fixed Thai header and one explanatory label. The constructor loads the
 * XAML, turns on the iOS safe area and lets MainControl set up the shared responsive menu. It then
 * replaces StkMain's contents with that label.
 */
using CustomerApp.Controller;
using CustomerApp.Model;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePaydayloanPlaymentDetail : ContentPage
    {
        public InsurancePaydayloanPlaymentDetail()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // TabMenuModel is passed in and reassigned from the result, so the menu state after
            // this call is whatever MainControl returns.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsurancePaydayPaymentDetail", this, true);

            txtHeader.Text = "หนี้สินเงินกู้ชำระเบี้ยแทนอัตโนมัติ";

            // Clearing first leaves the label as the only child of StkMain, whatever the XAML
            // declared.
            if (StkMain.Children != null)
                StkMain.Children.Clear();

            StkMain.Children.Add(
                new Label { Text = "เป็น หนี้สินเงินกู้จากการค้างชำระเบี้ย", Style = (Style)Application.Current.Resources["labelHeaderStyle"], TextColor = Color.Default, LineBreakMode = LineBreakMode.WordWrap });
        }
    }
}
