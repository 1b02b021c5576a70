/*
 * Builds a detail page that explains one premium type chosen by a short code. The constructor
 * loads the XAML, sets up the shared responsive menu, empties StkMain, then sets txtHeader to an
 * English title and adds one wrapped description label for that code. Any code not matched shows
 * an alert instead.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePaymentUNLDetail : ContentPage
    {
        public InsurancePaymentUNLDetail(string UNType)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Passes the current TabMenuModel, this page's name and Navigation to the shared menu
            // helper, and stores the model the call returns.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "InsurancePaymentUNLDetail", this, true, false, false);
            if (StkMain.Children != null)
            {
                // Clearing first leaves StkMain holding no more than the single label added by the
                // switch.
                StkMain.Children.Clear();
            }
            // Matching is exact and case-sensitive. For example, "RTU" sets the header to "Regular
            // Top-Up Premium" and adds one label, while "rtu" falls to default.
            switch (UNType)
            {
                case "RP":
                    txtHeader.Text = "Regular Premium";
                    StkMain.Children.Add(new Label
                    {
                        Text = "หมายถึง เบี้ยประกันภัยหลัก",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.Default,
                        LineBreakMode = LineBreakMode.WordWrap,
                    });
                    break;
                case "RTU":
                    txtHeader.Text = "Regular Top-Up Premium";
                    StkMain.Children.Add(new Label
                    {
                        Text = "หมายถึง เบี้ยประกันภัยเพิ่มเติมพิเศษแบบชำระเป็นประจำพร้อมเบี้ยประกันภัยหลัก",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.Default,
                        LineBreakMode = LineBreakMode.WordWrap,
                    });
                    break;
                case "ATU":
                    txtHeader.Text = "Adhoc Top-Up Premium";
                    StkMain.Children.Add(new Label
                    {
                        Text = "หมายถึง เบี้ยประกันภัยเพิ่มเติมพิเศษแบบไม่ชำระเป็นประจำพร้อมเบี้ยประกันภัยหลัก",
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        TextColor = Color.Default,
                        LineBreakMode = LineBreakMode.WordWrap,
                    });
                    break;
                // Null or unknown codes land here. StkMain stays empty and txtHeader keeps its
                // XAML value.
                default:
                    DisplayAlert("แจ้งเตือน", "ไม่มีรายการที่ต้องชำระ", "OK");
                    break;
            }
        }
    }
}
