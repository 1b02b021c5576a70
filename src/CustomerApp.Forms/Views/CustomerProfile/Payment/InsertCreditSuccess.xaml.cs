/*
 * Code-behind for the page shown after a credit payment request. The constructor fills the
 * StkMessage stack with a thank-you message or an apology, depending on the Pass flag. The success
 * message includes the policy number and formatted amount from the first payment entry. The
 * SelectBankPay button rebuilds the navigation stack so that popping this page lands on the
 * Insurance page, with LandingPage beneath it. FlagClick is shared between the constructor and the
 * click handler to stop overlapping navigations.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Utilitys;

namespace CustomerApp.Views.CustomerProfile.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsertCreditSuccess : ContentPage
    {
        /// <summary>
        /// Guards SelectBankPay_Clicked against re-entry. It is true when idle and false while a
        /// navigation is in progress.
        /// </summary>
        bool FlagClick;
        /// <summary>
        /// The payment data cast from the constructor's object argument. If that argument is not a
        /// List&lt;V_PAYMENT_PARAM&gt;, this field is null.
        /// </summary>
        List<V_PAYMENT_PARAM> bankDataS;
        /// <summary>
        /// Pass selects the success or the failure message. On the success path, paymentData must
        /// be a non-empty List&lt;V_PAYMENT_PARAM&gt;, because its first element is read.
        /// </summary>
        public InsertCreditSuccess(bool Pass, object paymentData)
        {
            // Starts unlocked so the first button press is handled.
            FlagClick = true;
            bankDataS = paymentData as List<V_PAYMENT_PARAM>;
            // InitializeComponent must run before the lines below, because StkMessage,
            // SelectBankPay and the safe-area setting all refer to elements created from the XAML.
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Passes the current menu model, the navigation, a page key and this page to the
            // shared menu builder, and keeps the model it returns.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PaySuccess", this, false, false, false);
            // The lambda drops the sender and event arguments, because the handler takes none.
            SelectBankPay.Clicked += (s, e) => SelectBankPay_Clicked();

            if (Pass == true)
            {

                // Clearing first means the stack holds only the views added below, whatever the
                // XAML declared.
                if (StkMessage.Children != null) StkMessage.Children.Clear();

                // Both branches start with the same image and then a large blue heading. Grey text
                // lines follow the heading.
                StkMessage.Children.Add(new Image
                {
                    Source = "thankyou",
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "THANK YOU",                    
                    FontSize = 40,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    Margin = new Thickness(15),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "บริษัทขอขอบคุณที่ท่านได้แจ้งความประสงค์",
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                // Uses the first payment entry only. Later entries in the list are not shown.
                StkMessage.Children.Add(new Label
                {
                    Text = "ขอชำระเบี้ยประกันของกรมธรรม์เลขที่ " + bankDataS[0].POLICY,
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                // The amount string is formatted by PublicClassConvert.StringToMoney before the
                // currency word is appended.
                StkMessage.Children.Add(new Label
                {
                    Text = "จำนวนเงินเบี้ยประกัน " + PublicClassConvert.StringToMoney(bankDataS[0].SUM_AMOUNT) + " บาท",
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "โดยบริษัทจะนำส่งข้อมูลให้ธนาคารอนุมัติวงเงิน",
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "เมื่อทราบผลการอนุมัติแล้ว",
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "บริษัทจะดำเนินการออกใบเสร็จรับเงิน",
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "เบี้ยประกันภัยและจะจัดส่งให้ท่านต่อไป",
                    FontSize = 23,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });
            }
            else
            {
                // The failure branch builds the same layout as the success branch. Its grey labels
                // set no FontSize, so their size comes from labelHeaderStyle.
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
                    FontSize = 40,
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#0057a8"),
                    Margin = new Thickness(15),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "การทำรายการชำระเงิน ไม่สมบูรณ์",
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "กรุณาดำเนินการใหม่ภายหลัง",
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "หรือ ติดต่อเจ้าหน้าที่ธนาคาร",
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });

                StkMessage.Children.Add(new Label
                {
                    Text = "ขอบคุณที่ใช้บริการ",
                    Style = (Style)App.Current.Resources["labelHeaderStyle"],
                    TextColor = Color.FromHex("#666666"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });
            }
        }
        /// <summary>
        /// async void is used because it is called from an event lambda, so every exception is
        /// handled inside this method rather than by a caller.
        /// </summary>
        private async void SelectBankPay_Clicked()
        {
            try
            {
                // A press that arrives while FlagClick is false does nothing except run the
                // finally block.
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // The loading popup stays up until the finally block hides it, on both success
                    // and failure.
                    await PopupExtension.ShowLoading();

                    // i stays at 2, so each pass removes the page just below this one, until only
                    // this page is left. For example, the stack [A, B, C, this] becomes [A, B,
                    // this], then [A, this], then [this], where the count of 1 ends the loop.
                    for (int i = 2; i <= this.Navigation.NavigationStack.Count;)
                    {
                        this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - i]);
                    }

                    // These inserts run in order, giving the stack [LandingPage, Insurance, this].
                    this.Navigation.InsertPageBefore(new LandingPage(), this);
                    this.Navigation.InsertPageBefore(new Insurance(), this);

                    // Popping this page shows Insurance, and LandingPage becomes its back target.
                    await Navigation.PopAsync();

                    // Unlocks the button once navigation has finished.
                    FlagClick = true;
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message in an alert instead of letting it escape the async
                // void method.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // Runs on every path, so the loading popup is hidden after both success and
                // exceptions.
                await PopupExtension.HideLoading();
            }
        }
    }
}
