/*
 * Shows the result of a payment. When the constructor's Pass flag is true it fills in the paid
 * amount; otherwise it replaces the message stack with a failure notice. Its one button rebuilds
 * the navigation stack so that popping lands on the Insurance page, which sits above LandingPage.
 * FlagClick blocks repeated taps while that runs.
 */
using CommonServiceLocator;
using CustomerApp.Controller;
using CustomerApp.Model;
using Plugin.Connectivity;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static CustomerApp.PublicClass.PublicClassConvert;
using static CustomerApp.PublicClass.publicClassApi;
using static CustomerApp.Controller.MainControl;

namespace CustomerApp.Views.CustomerProfile.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PaySuccess : ContentPage 
    {
        /// <summary>
        /// True while no button handling is in progress; the click handler clears it on entry and
        /// sets it again after the pop completes.
        /// </summary>
        bool FlagClick = true;
        int id;

        /// <summary>
        /// amount is formatted through StringToMoney, and Pass picks the success or failure layout.
        /// </summary>
        public PaySuccess(string amount,bool Pass)
        {
           
            InitializeComponent();

            // Keeps page content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
            // Rebuilds the shared tab menu model for this page, passing the key "PaySuccess".
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "PaySuccess", this, false, false, false);
         
            // Wired in code after InitializeComponent, since the button is defined in the XAML.
            SelectBankPay.Clicked += (s,e) => SelectBankPay_Clicked();


            if (Pass)
            {
                
                // Success keeps the XAML layout and only sets the amount line, which wraps the
                // formatted amount in Thai text.
                AmountPay.Text = "จำนวนเงิน " + StringToMoney(amount) + " บาท";
            }
            else
            {
                // Removes the XAML success content so the failure image and labels added below are
                // the only children.
                if (StkMessage.Children != null) StkMessage.Children.Clear();
                StkMessage.Children.Add(new Image
                {
                    Source = "thankyou",
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                StkMessage.Children.Add(new Label
                {
                    Text = "SORRY",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    FontSize = 40,
                    TextColor = Color.FromHex("#0057a8"),
                    Margin = new Thickness(15),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                StkMessage.Children.Add(new Label
                {
                    Text = "การทำรายการชำระเงิน ไม่สมบูรณ์",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                StkMessage.Children.Add(new Label
                {
                    Text = "กรุณาดำเนินการใหม่ภายหลัง",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                StkMessage.Children.Add(new Label
                {
                    Text = "หรือ ติดต่อเจ้าหน้าที่ธนาคาร",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                StkMessage.Children.Add(new Label
                {
                    Text = "ขอบคุณที่ใช้บริการ",
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });

            }            
        }


        private async void SelectBankPay_Clicked()
        {
            try
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    // i stays at 2 and each removal shrinks the stack, so the page just under this
                    // one is removed again and again until only this page remains. For example,
                    // [A,B,this] removes B, then A, then stops when the count reaches 1.
                    for (int i = 2; i <= Navigation.NavigationStack.Count;)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - i]);
                    }
                    // The two inserts give [LandingPage, Insurance, this], so the pop below shows
                    // Insurance.
                    Navigation.InsertPageBefore(new LandingPage(), this);
                 
                    Navigation.InsertPageBefore(new Insurance(), this);

                    await Navigation.PopAsync();

                    FlagClick = true;
                }

            }
            catch (Exception ex)
            {
                // Logs the exception under a fixed tag, then shows its message in an alert.
                var processSentry = SendLogSentry("payment-success-select-bank-payment", ex);
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");

            }
        }

       
    
    }
}
