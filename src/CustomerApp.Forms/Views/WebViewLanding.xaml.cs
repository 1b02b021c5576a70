/*
 * Hosts a full-screen web view that loads a given URL, with one to four values handed to the
 * custom SetHeader methods of WebView_eServices, plus a close image that pops the page off the
 * navigation stack. Each constructor picks a setup method by its argument count, and the
 * four-string one also by a system code, and may set the title label. The setup method writes the
 * header values, stretches the view, assigns Source and wires the close tap. The FlagClick field
 * is shared by those tap handlers so that only one pop runs at a time.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewLanding : ContentPage
    {
        /// <summary>
        /// True while no close tap is in progress. The tap handler clears it before awaiting
        /// PopAsync and sets it back afterwards, so repeated taps during the pop are ignored
        /// instead of each calling PopAsync.
        /// </summary>
        bool FlagClick = true;
        public WebViewLanding(string url)
        {
            // InitializeComponent must run first, because LbTitle, WebView_eServices and
            // imageClose are created from the XAML and are not usable before it.
            InitializeComponent();
            // Keeps page content within the iOS safe area insets; the call has no effect on other
            // platforms.
            this.On<iOS>().SetUseSafeArea(true);
              SetUrlWebView(url);
        }
        /// <summary>
        /// Works like the single-URL form, but the caller supplies the header name while the value
        /// is still the current UserId.MyProperty.
        /// </summary>
        public WebViewLanding(string url,string header)
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
            SetUrlWebViewHeader(url, header);
        }
        /// <summary>
        /// Sets a fixed title and sends param1 and param2 through SetUrlWebViewfun under its
        /// name-id and policy-id header names.
        /// </summary>
        public WebViewLanding(string url,string param1, string param2)
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
            LbTitle.Text = "ข้อมูลการลงทุน";
            SetUrlWebViewfun(url,param1, param2);
        }
        public WebViewLanding(string url, string param1, string param2,string system)
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
            LbTitle.Text = "สมัครหักบัตรเครดิต";
            // The three system checks are separate exact, case-sensitive comparisons. "RE" keeps
            // the title set above, while "OFund" and "FBFund" replace it and reuse the
            // three-string setup. Any other value loads no URL and attaches no close tap.
            if (system == "RE")
            {
                SetUrlWebViewRecurring(url, param1, param2);
            }
            if (system == "OFund")
            {
                LbTitle.Text = "ข้อมูลอื่น ๆ เกี่ยวกับยูนิตลิงค์";
                SetUrlWebViewfun(url, param1, param2);
            }
            if (system == "FBFund")
            {
                LbTitle.Text = "ผลประโยชน์สำหรับแบบประกันยูนิต ลิงค์";
                SetUrlWebViewfun(url, param1, param2);
            }


        }
        /// <summary>
        /// The four params go to SetHeader through SetHeader4 in that order.
        /// </summary>
        public WebViewLanding(string url, string param1, string param2, string param3,string param4)
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
            LbTitle.Text = "Fund Fact Sheet";
            SetUrlWebViewFundFactSheet(url, param1, param2,param3,param4);
        }

        /// <summary>
        /// Sends the current UserId.MyProperty under the fixed LORNEVIAHappyLifeToken name, then
        /// loads url and attaches the close tap.
        /// </summary>
        private void SetUrlWebView(string url)
        {

            WebView_eServices.SetHeader("LORNEVIAHappyLifeToken", CustomerApp.PublicClass.UserId.MyProperty);
            WebView_eServices.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.VerticalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.Source = url;
            // Every setup method adds its own recognizer. Each constructor calls at most one of
            // them, so the close image gets at most one handler.
            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;

                    }

                })
            });

        }
        private void SetUrlWebViewHeader(string url,string header)
        {

          
            WebView_eServices.SetHeader(header, CustomerApp.PublicClass.UserId.MyProperty);
            WebView_eServices.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.VerticalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.Source = url;
            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                   
                        await Navigation.PopAsync();
                        FlagClick = true;

                    }

                })
            });

        }
        /// <summary>
        /// Shared by the three-string constructor and by the OFund and FBFund system codes, so a
        /// change here affects all three pages.
        /// </summary>
        private void SetUrlWebViewfun(string url,string param1, string param2)
        {


            WebView_eServices.SetHeader("TokenNameIdLORNEVIAHappyLife", param1);
            WebView_eServices.SetHeader2("TokenPolicyIdLORNEVIAHappyLife", param2);
            WebView_eServices.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.VerticalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.Source = url;
            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        await Navigation.PopAsync();
                        FlagClick = true;

                    }

                })
            });

        }
        /// <summary>
        /// Reached only for system "RE". It differs from SetUrlWebViewfun only in the two header
        /// names, TokenLORNEVIAHappyLife and Policy.
        /// </summary>
        private void SetUrlWebViewRecurring(string url, string param1, string param2)
        {


            WebView_eServices.SetHeader("TokenLORNEVIAHappyLife", param1);
            WebView_eServices.SetHeader2("Policy", param2);
            WebView_eServices.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.VerticalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.Source = url;
            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        await Navigation.PopAsync();
                        FlagClick = true;

                    }

                })
            });

        }
        private void SetUrlWebViewFundFactSheet(string url, string param1, string param2, string param3,string param4)
        {


            // Values map by position: param1 to the name id, param2 to the fund code, param3 to
            // the premium name and param4 to the GuId name.
            WebView_eServices.SetHeader("TokenNameIdLORNEVIAHappyLife", param1);
            WebView_eServices.SetHeader2("TokenFundCodeLORNEVIAHappyLife", param2);
            WebView_eServices.SetHeader3("TokenPremiumTYBLAHappyLife", param3);
            WebView_eServices.SetHeader4("GuIdLORNEVIAHappyLife", param4);
            WebView_eServices.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.VerticalOptions = LayoutOptions.FillAndExpand;
            WebView_eServices.Source = url;
            imageClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        await Navigation.PopAsync();
                        FlagClick = true;

                    }

                })
            });

        }
    }
}
