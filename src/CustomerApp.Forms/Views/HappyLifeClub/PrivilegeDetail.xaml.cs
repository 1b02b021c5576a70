/*
 * Shows the detail page for one privilege, fetched by id each time the page appears. RefreshData
 * downloads the privilege JSON and a CSS address, fills the title, photo, claim button and four
 * collapsible contact rows, and rebuilds the body text as an HTML page for the WebTestHtml
 * WebView. Several property-change handlers then keep resetting the WebView's HeightRequest so it
 * sizes to its content rather than scrolling inside itself. Tap gestures set up in the constructor
 * expand and collapse the contact rows, and the share and claim actions are wired through
 * TabMenuModel and btCheckPermission.
 */
using System;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Controller;
using System.Json;
using CustomerApp.Controls;
using Rg.Plugins.Popup.Extensions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeDetail : ContentPage
    {
        string _NamePage = "";
        /// <summary>
        /// Guards Share_Clicked against a second share sheet opening while one is already showing.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// One-shot flag: PrivilegeDetail_PropertyChanged toggles LbShow1 only on the first
        /// renderer change that comes while the page is not busy.
        /// </summary>
        bool FlagShowWWW = true;
        /// <summary>
        /// First real measured height of the WebView; 0 means it has not been captured yet, and
        /// WebTestHtml_PropertyChanged branches on that.
        /// </summary>
        double FirstHeight = 0;
        string Name = "";
        string SureName = "";

        string Name2 = "";
        string SureName2 = "";
        int _id;
        JToken JObjectData;
        public PrivilegeDetail(int id)
        {
            InitializeComponent();
            // _id is kept so OnAppearing can reload the same privilege every time the page is
            // shown again.
            _id = id;

            CustomerApp.PublicClass.PrivilegeID.MyProperty = id;
            On<iOS>().SetUseSafeArea(true);

            // TabMenuModel must be set up here before RefreshData, which assigns its share command
            // and makes it the BindingContext.
            TabMenuModel = MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "PrivilegeDetail", this);
            // The tap gestures are attached once, here, so the contact rows can be toggled before
            // any data arrives.
            lblClickFucntion();

            Name2 = Name.ToString();
            SureName2 = SureName2.ToString();

            btCheckPermission.Clicked += BtCheckPermission_Clicked;

            // On Android tablets only, the claim button gets a fixed 180 width; every other device
            // keeps the layout from XAML.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    btCheckPermission.WidthRequest = 180;
                }
            }


        }


        /// <summary>
        /// Opens the login flow with "PrivilegeStatus" as its target, then sends the claim tracking
        /// event after that call returns.
        /// </summary>
        async void BtCheckPermission_Clicked(object sender, EventArgs e)
        {
            FunctionLogin function = new FunctionLogin();
            await function.ShowNavigationLoginAsync(Navigation, "PrivilegeStatus");


            EventTrackingModel myEvent = new EventTrackingModel()
            {
                Event = "Innovation-privilege-detail-claim"
            };
            publicClassApi.EventTrackingApiAsync(myEvent);
        }


        /// <summary>
        /// A HeightRequest of -1 clears any fixed height, so the WebView measures again whenever
        /// the scroll view or the image changes size.
        /// </summary>
        private void ScrollViewPri_SizeChanged(object sender, EventArgs e)
        {
            WebTestHtml.HeightRequest = -1;
        }

        private void Image1_SizeChanged(object sender, EventArgs e)
        {
            WebTestHtml.HeightRequest = -1;
        }

        private void WebTestHtml_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == HeightProperty.PropertyName)
            {
                //It's for iOS to work
                var w = sender as WebView;

                // Until a real height is captured: 100 is switched back to auto size, 0 gets a
                // temporary 100, and any other value is stored and pinned. Because FirstHeight is
                // set before HeightRequest at the pin step, the HeightRequest change then raised
                // goes to the Android branch below and resets the request to -1 again.
                if (FirstHeight == 0)
                {
                    if (w.Height == 100)
                    {
                        w.HeightRequest = -1;
                    }
                    else if (w.Height == 0)
                    {
                        w.HeightRequest = 100;
                    }
                    else
                    {
                        FirstHeight = w.Height;
                        w.HeightRequest = w.Height;
                    }
                }

            }
            // Once FirstHeight is known, any new HeightRequest is cleared back to auto size;
            // setting -1 when it is already -1 raises no new change, so this does not loop.
            if (e.PropertyName == HeightRequestProperty.PropertyName)
            {
                //It's for Android to work 
                if (FirstHeight != 0)
                {
                    var w = sender as WebView;
                    w.HeightRequest = -1;
                }
            }
        }

        private void PrivilegeDetail_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // it is for android to work 
            if (e.PropertyName == "Renderer")
            {
                // Runs only once: FlagShowWWW is cleared here, so later "Renderer" changes do
                // nothing.
                if (FlagShowWWW)
                {
                    if (!IsBusy)
                    {
                        FlagShowWWW = false;

                        // Showing and then hiding LbShow1 in the same step leaves it hidden.
                        LbShow1.IsVisible = true;
                        LbShow1.IsVisible = false;
                    }
                }
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // With no connection the data is not loaded and the internet popup is pushed instead;
            // without one, every appearance calls RefreshData again.
            if (!CustomerApp.PublicClass.publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData(_id);
            }
        }

        /// <summary>
        /// Shares title and url with an empty Text; FlagClick is restored only after the share call
        /// completes.
        /// </summary>
        async void Share_Clicked(string text, string title, string url)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await CrossShare.Current.Share(new ShareMessage { Text = "", Title = title, Url = url });
                FlagClick = true;
            }

        }

        /// <summary>
        /// Any exception, such as a missing JSON key making ToString throw on null, bad JSON, or an
        /// unparsable device width, ends in an alert with its message; the finally block always
        /// hides the loading popup.
        /// </summary>
        private async void RefreshData(int id)
        {
            try
            {
                await PopupExtension.ShowLoading();

                var result = await CustomerApp.PublicClass.publicClassApi.GetDataApiAsyncDrarelia(CustomerApp.PublicClass.publicClassApi.UrlApiDrarelia + "api/v1/privileges2/Detail/" + id.ToString());

                var body = (string)result;
                // A second request fetches the CSS value, which later becomes the stylesheet href
                // of the generated HTML.
                var resultCSS = await CustomerApp.PublicClass.publicClassApi.GetDataApiAsyncDrarelia(CustomerApp.PublicClass.publicClassApi.UrlApiDrarelia + "api/v1/css");

                var bodyCSS = resultCSS as JsonValue;

                var validate = Newtonsoft.Json.Linq.JObject.Parse(body);
                if (validate != null)
                {
                    Label1.Text = validate["Title"].ToString();
                    if (validate["Photo"].ToString() != "")
                    {
                        // The photo fills the device width at a 2:1 ratio; for example, a width of
                        // 360 gives a height of 180.
                        var deviceWidth = double.Parse(CustomerApp.PublicClass.WidthDevice.MyProperty);

                        var url = validate["Photo"].ToString();
                        Image1.Source = ImageSource.FromUri(new Uri(url));
                        Image1.WidthRequest = deviceWidth;
                        Image1.HeightRequest = deviceWidth / 2;
                        Image1.VerticalOptions = LayoutOptions.FillAndExpand;
                        Image1.HorizontalOptions = LayoutOptions.FillAndExpand;
                        Image1.Aspect = Aspect.AspectFill;
                    }

                    HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                    var css = publicClassApi.JsonValueToString(bodyCSS.ToString());
                    var str = validate["Detail"].ToString();

                    // Real line breaks become spaces and double quotes become single quotes, so
                    // the text sits cleanly inside the HTML built below.
                    str = str.Replace('\r', ' ').Replace('\n', ' ').Replace('"', '\'');
                    string[] substrings = str.Split('\\');
                    string strHtml = "";


                    // PromotionType "0" hides the claim button, and "2" sets it from Limit. Any
                    // other type leaves the button as an earlier refresh or the XAML left it,
                    // because nothing here resets it.
                    if (validate["PromotionType"].ToString() == "0")
                    {
                        btCheckPermission.IsVisible = false;
                    }
                    if (validate["PromotionType"].ToString() == "2")
                    {
                        // A Limit of "0" shows a disabled grey button with black text; any other
                        // Limit enables the button with the claim text.
                        if (validate["Limit"].ToString() == "0")
                        {
                            btCheckPermission.Text = "สิทธิ์เต็ม";
                            btCheckPermission.IsEnabled = false;
                            btCheckPermission.BackgroundColor = Color.FromHex("#EBEBEB");
                            btCheckPermission.TextColor = Color.Black;
                        }
                        else if (validate["Limit"].ToString() != "0")
                        {
                            btCheckPermission.Text = "รับสิทธิ์";
                            btCheckPermission.IsEnabled = true;

                        }
                    }



                    // Removes literal escape sequences left in the text after each backslash. A
                    // piece that is just "r", "n" or "t" is dropped, and a longer piece starting
                    // with one of them loses that first letter. For example, "Hi\\nThere\\r"
                    // splits into "Hi", "nThere" and "r", which gives "HiThere".
                    foreach (string item in substrings)
                    {
                        if (item.Length == 0)
                        {
                            continue;
                        }

                        if (!(item == "r" || item == "n" || item == "t") || !(item.Length == 1))
                        {
                            string ss = item;

                            if (item[0].Equals('r') || item[0].Equals('n') || item[0].Equals('t'))
                            {

                                ss = ss.Substring(1, ss.Length - 1);

                                strHtml = strHtml + ss;
                            }
                            else
                            {
                                strHtml = strHtml + item;
                            }
                        }
                    }

                    var Shareurl = validate["ShareURL"].ToString();
                    // The snowball tap shares the current title and this privilege's ShareURL.
                    TabMenuModel.tapSnowBallCommand = new Command(() => Share_Clicked("", Label1.Text, Shareurl));
                    // Clearing BindingContext first makes the reassignment count as a change, so
                    // bindings read TabMenuModel again even when it is the same object.
                    BindingContext = null;
                    BindingContext = TabMenuModel;


                    // Images are forced to full width and the page's own scrolling is turned off,
                    // so the outer ScrollViewPri does the scrolling and the WebView height
                    // handlers set its size.
                    string strHtmlTAg = "<html> <head>\r\n                      <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>\r\n                </head>" + "<link href='" + css + "' rel='stylesheet'>" + "<body>" + "<style> img { width:100% !important; height: auto !important;}" + " body {overflow-x: hidden;overflow-y: hidden;padding:0px 10px 10px 10px;height:100%; }</style>" + strHtml + "</body></html>";
                    htmlSource.Html = strHtmlTAg;







                    WebTestHtml.Source = htmlSource;


                    // An empty contact field is shown as "-" so each expanded row still has text.
                    LbShow1.Text = validate["Address"].ToString() == "" ? "-" : validate["Address"].ToString();
                    LbShow2.Text = validate["Website"].ToString() == "" ? "-" : validate["Website"].ToString();
                    LbShow3.Text = validate["Email"].ToString() == "" ? "-" : validate["Email"].ToString();
                    LbShow4.Text = validate["Telephone"].ToString() == "" ? "-" : validate["Telephone"].ToString();


                }





            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Wraps the given fragment in a minimal HTML page with the same viewport settings as
        /// RefreshData, but with no CSS link or styles.
        /// </summary>
        private void LoadTestHtml(string pstrSomeInnerContentToDisplay)
        {
            WebTestHtml.Source = new HtmlWebViewSource
            {
                Html = @"<html>
                <head>
                      <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>
                </head>
                <body height='100%'>"
                    + pstrSomeInnerContentToDisplay + @"</body>
           </html>"
            };
        }


        /// <summary>
        /// Sets the given source, clears any fixed height so the WebView sizes to its content, and
        /// makes it visible.
        /// </summary>
        private void WebTestHtml_Navigated(HtmlWebViewSource ele)
        {

            WebTestHtml.Source = ele;
            WebTestHtml.HeightRequest = -1;
            WebTestHtml.IsVisible = true;
        }

        /// <summary>
        /// Each of the four contact rows has two tap targets, a StackLayout named Stk and a second
        /// named stack, that toggle the same LbShow label. Its arrow turns to 180 when the row is
        /// open and back to 0 when it is closed.
        /// </summary>
        void lblClickFucntion()
        {


            Stk1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (LbShow1.IsVisible)
                    {
                        LbShow1.IsVisible = false;
                        Ar1.Rotation = 0;
                    }
                    else
                    {
                        LbShow1.IsVisible = true;
                        Ar1.Rotation = 180;
                    }
                })
            });
            stackAddress.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (LbShow1.IsVisible)
                    {
                        LbShow1.IsVisible = false;
                        Ar1.Rotation = 0;
                    }
                    else
                    {
                        LbShow1.IsVisible = true;
                        Ar1.Rotation = 180;
                    }
                })
            });
            Stk2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (LbShow2.IsVisible)
                    {
                        LbShow2.IsVisible = false;
                        Ar2.Rotation = 0;
                    }
                    else
                    {
                        LbShow2.IsVisible = true;
                        Ar2.Rotation = 180;
                    }
                })
            });
            stackWeb.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (LbShow2.IsVisible)
                    {
                        LbShow2.IsVisible = false;
                        Ar2.Rotation = 0;
                    }
                    else
                    {
                        LbShow2.IsVisible = true;
                        Ar2.Rotation = 180;
                    }
                })
            });
            Stk3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (LbShow3.IsVisible)
                    {
                        LbShow3.IsVisible = false;
                        Ar3.Rotation = 0;
                    }
                    else
                    {
                        LbShow3.IsVisible = true;
                        Ar3.Rotation = 180;
                    }
                })
            });
            stackEmail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (LbShow3.IsVisible)
                    {
                        LbShow3.IsVisible = false;
                        Ar3.Rotation = 0;
                    }
                    else
                    {
                        LbShow3.IsVisible = true;
                        Ar3.Rotation = 180;
                    }
                })
            });
            // Only the telephone row also scrolls, without animation, so that Stk4 is at the top
            // after it opens, bringing the expanded number into view.
            Stk4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if (LbShow4.IsVisible)
                    {
                        LbShow4.IsVisible = false;
                        Ar4.Rotation = 0;
                    }
                    else
                    {
                        LbShow4.IsVisible = true;
                        Ar4.Rotation = 180;
                        await ScrollViewPri.ScrollToAsync(Stk4, ScrollToPosition.Start, false);
                    }
                })
            });
            stackTel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if (LbShow4.IsVisible)
                    {
                        LbShow4.IsVisible = false;
                        Ar4.Rotation = 0;
                    }
                    else
                    {
                        LbShow4.IsVisible = true;
                        Ar4.Rotation = 180;
                        await ScrollViewPri.ScrollToAsync(Stk4, ScrollToPosition.Start, false);
                    }
                })
            });
        }
    }
}
