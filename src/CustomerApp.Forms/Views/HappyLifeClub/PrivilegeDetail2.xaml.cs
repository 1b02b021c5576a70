/*
 * Shows the detail page for one privilege. Each time the page appears it checks connectivity, then
 * fetches the privilege detail and a stylesheet URL from the API. From these it fills a photo, a
 * WebView of cleaned HTML, four collapsible contact sections, and a claim button whose state
 * depends on the promotion type and limit. Logged-in users (non-empty UserId.MyProperty) see a
 * title row with favourite icons; tapping them posts add or remove requests and updates the
 * privilege list passed in by the caller. The WebView height is settled by a handshake between its
 * PropertyChanged handler and the size-change handlers, and FlagClick is shared by the share and
 * favourite actions so only one of them runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Acr.UserDialogs;
using System.Json;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Newtonsoft.Json.Linq;
using CustomerApp.Controller;
using Rg.Plugins.Popup.Extensions;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using FFImageLoading.Forms;
using Plugin.Share;
using CustomerApp.Utilitys.Extensions;
using System.Net.Http;
using System.Net.Http.Headers;
using CustomerApp.Controls;
using Xamarin.Essentials;
namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeDetail2 : ContentPage
    {
        JToken JObjectData;
        int _id;
        /// <summary>
        /// Current favourite state. Fav_tapped only checks for == true, so null and false both
        /// count as not favourite.
        /// </summary>
        bool? _Flag_Fav;
        /// <summary>
        /// Holds the caller's list by reference, so the adds and removals in Fav_tapped are seen by
        /// the page that opened this one. The id-only constructor leaves it as a fresh empty list.
        /// </summary>
        private List<PrivilegeModel> _ListResponse_Data = new List<PrivilegeModel>();
        Flag_detail FlagDetail = new Flag_detail();
        /// <summary>
        /// Model whose favourite flags Fav_tapped updates; with the id-only constructor it stays a
        /// default model.
        /// </summary>
        PrivilegeModel _data = new PrivilegeModel();

        private string _NamePage = "";
        /// <summary>
        /// Shared guard for Share_Clicked and Fav_tapped: while it is false, taps on either are
        /// ignored.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Lets PrivilegeDetail_PropertyChanged do its label toggle once only.
        /// </summary>
        private bool FlagShowWWW = true;
        /// <summary>
        /// Used when the caller already has the model and list. The id and favourite flag come from
        /// data, and the id is also stored in PrivilegeID.MyProperty for other code to read.
        /// Loading waits for OnAppearing.
        /// </summary>
        public PrivilegeDetail2(PrivilegeModel data, List<PrivilegeModel> ListResponse_Data)
        {

            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            // The returned TabMenuModel later becomes the BindingContext in RefreshData, after its
            // share command is set.
            TabMenuModel = MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "PrivilegeDetail", this, true);
            _id = data.PrivilegesId;
            _Flag_Fav = data.Flag_Favourite;
            _data = data;
            _ListResponse_Data = ListResponse_Data;
            PublicClass.PrivilegeID.MyProperty = data.PrivilegesId;
            // Registers the tap handlers. It must run once per instance: a second call would add a
            // second set, and each tap would then toggle twice and cancel out.
            lblClickFucntion();
            Name2 = Name.ToString();
            SureName2 = SureName2.ToString();

            btCheckPermission.Clicked += BtCheckPermission_Clicked;

            // Android tablets get a fixed width of 180 for the claim button.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                btCheckPermission.WidthRequest = 180;
            }

        }

        /// <summary>
        /// Awaits the login navigation toward the status page before recording the claim event.
        /// </summary>
        private async void BtCheckPermission_Clicked(object sender, EventArgs e)
        {
            var function = new FunctionLogin();
            await function.ShowNavigationLoginAsync(this.Navigation, "PrivilegeStatus");

            var myEvent = new EventTrackingModel
            {
                Event = ("Innovation-privilege-detail-claim"),
            };
            // Not awaited, so the tracking call does not hold up the handler.
            publicClassApi.EventTrackingApiAsync(myEvent);
        }
        /// <summary>
        /// Used when only the id is known. The favourite flag defaults to false and the list stays
        /// empty, so favourite changes made here reach no caller list.
        /// </summary>
        public PrivilegeDetail2(int id, bool? Flag_Fav = false)
        {

            InitializeComponent();
            _id = id;
            _Flag_Fav = Flag_Fav;
            PublicClass.PrivilegeID.MyProperty = id;
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "PrivilegeDetail", this, true);
            lblClickFucntion();
            Name2 = Name.ToString();
            SureName2 = SureName2.ToString();

            btCheckPermission.Clicked += BtCheckPermission_Clicked;

            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                btCheckPermission.WidthRequest = 180;
            }

        }

        /// <summary>
        /// Setting HeightRequest to -1 lets the WebView take its measured size again after the
        /// scroll area resizes.
        /// </summary>
        private void ScrollViewPri_SizeChanged(object sender, EventArgs e)
        {

            WebTestHtml.HeightRequest = -1;


        }

        /// <summary>
        /// Same reset when the photo's size changes, for example once the image has loaded and
        /// taken its width and half-width height.
        /// </summary>
        private void Image1_SizeChanged(object sender, EventArgs e)
        {



            WebTestHtml.HeightRequest = -1;


        }
        string Name = "";
        string SureName = "";

        string Name2 = "";
        string SureName2 = "";
        /// <summary>
        /// Zero means the WebView has not yet reported a usable height. Nothing here sets it back
        /// to zero, so the first-height branch stops after the first real measurement.
        /// </summary>
        double FirstHeight = 0;
        /// <summary>
        /// Drives the WebView to a real height in steps. Trace: a Height of 0 sets the request to
        /// 100. The resulting Height of 100 sets the request to -1 so the content is measured. A
        /// Height of, say, 850 is then recorded in FirstHeight and pinned as the request.
        /// </summary>
        private void WebTestHtml_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {


            if (e.PropertyName == VisualElement.HeightProperty.PropertyName)
            {
                var source = sender as WebView;
                if (FirstHeight == 0)
                {
                    if (source.Height == 100)
                    {
                        source.HeightRequest = -1;

                    }
                    else if (source.Height == 0)
                    {
                        source.HeightRequest = 100;

                    }
                    else
                    {
                        FirstHeight = source.Height;
                        source.HeightRequest = source.Height;


                    }
                }





            }

            // Once a first height is recorded, any change of HeightRequest is overwritten with -1
            // so later layouts use the measured size. Before that, the 100 and -1 steps above are
            // left alone.
            if (e.PropertyName == VisualElement.HeightRequestProperty.PropertyName)
            {

                if (FirstHeight == 0)
                {

                    return;
                }
                var w = sender as WebView;
                w.HeightRequest = -1;


            }




        }
        /// <summary>
        /// On the first "Renderer" change while the page is not busy, shows LbShow1 and hides it
        /// again once. FlagShowWWW keeps this from repeating.
        /// </summary>
        private void PrivilegeDetail_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Renderer")
            {

                if (FlagShowWWW)
                {
                    if (IsBusy == false)
                    {
                        FlagShowWWW = false;
                        LbShow1.IsVisible = true;
                        LbShow1.IsVisible = false;
                    }

                }
            }
        }
        /// <summary>
        /// Without a connection it shows the offline popup and skips loading. Otherwise data is
        /// fetched again on every appearance, so returning to the page refreshes it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }

            RefreshData(_id);
        }
        /// <summary>
        /// The text argument is ignored. FlagClick blocks a second share, or a favourite tap, until
        /// the share call returns.
        /// </summary>
        async void Share_Clicked(string text, string title, string url)
        {

            if (FlagClick)
            {
                FlagClick = false;


                await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Text = "",
                    Title = title,
                    Url = url
                });
                FlagClick = true;




            }


        }

        /// <summary>
        /// Loads one privilege and fills the page. The loading popup is hidden in finally whether
        /// or not any step fails.
        /// </summary>
        private async void RefreshData(int id)
        {
            try
            {
                await PopupExtension.ShowLoading();

                // The two requests run one after another. If either fails, or the JSON lacks a
                // field read below, the remaining UI updates are skipped and the exception message
                // is shown.
                string json = await publicClassApi.GetDataApiAsync2(publicClassApi.UrlApiEddy + "api/v1/privileges2/Detail/" + id.ToString());
                JsonValue json_css = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/css");

                JObject jsonDoc = JObject.Parse(json);

                if (jsonDoc != null)
                {



                    if (jsonDoc["Photo"].ToString() != "")
                    {
                        // WidthDevice.MyProperty holds the width as a string. The image takes the
                        // full width and half of it as height, so 400 gives 200.
                        var width = double.Parse(WidthDevice.MyProperty);
                        string url = jsonDoc["Photo"].ToString();
                        Image1.Source = ImageSource.FromUri(new Uri(url));
                        Image1.WidthRequest = width;
                        Image1.HeightRequest = width / 2;
                        Image1.VerticalOptions = LayoutOptions.FillAndExpand;
                        Image1.HorizontalOptions = LayoutOptions.FillAndExpand;
                        Image1.Aspect = Aspect.AspectFill;

                    }

                    var htmlSource = new HtmlWebViewSource();

                    // The CSS endpoint's value is used below as a stylesheet href, not inlined.
                    string css = publicClassApi.JsonValueToString(json_css.ToString());

                    string StripTags = jsonDoc["Detail"].ToString();

                    // Line breaks become spaces and double quotes become single quotes before the
                    // split on backslashes.
                    StripTags = StripTags.Replace('\r', ' ');
                    StripTags = StripTags.Replace('\n', ' ');
                    StripTags = StripTags.Replace('"', '\'');

                    string[] test = StripTags.Split(new string[] { "\\" }, StringSplitOptions.None);

                    string strHtml = "";
                    // Type "0" hides the claim button. Type "2" sets it by Limit, with "0" giving
                    // a disabled grey button. Other types keep the button's current state.
                    if (jsonDoc["PromotionType"].ToString() == "0")
                    {
                        btCheckPermission.IsVisible = false;

                    }

                    if (jsonDoc["PromotionType"].ToString() == "2")
                    {
                        if (jsonDoc["Limit"].ToString() == "0")
                        {
                            btCheckPermission.Text = "สิทธิ์เต็ม";
                            btCheckPermission.IsEnabled = false;
                            btCheckPermission.BackgroundColor = Color.FromHex("#EBEBEB");
                            btCheckPermission.TextColor = Color.Black;
                        }
                        else if (jsonDoc["Limit"].ToString() != "0")
                        {
                            btCheckPermission.Text = "รับสิทธิ์";
                            btCheckPermission.IsEnabled = true;
                        }

                    }



                    // Rebuilds the text from the backslash-separated pieces, dropping a leading r,
                    // n or t from each piece and skipping pieces that are only that letter. For
                    // example, "a\nb" splits into "a" and "nb" and becomes "ab".
                    foreach (var item in test)
                    {

                        if (item == "r" || item == "n" || item == "t")
                        {
                            if (item.Length == 1)
                            {

                                continue;
                            }
                        }
                        string temp = item;
                        if (temp.Length > 0 && (temp[0] == 'r' || temp[0] == 'n' || temp[0] == 't'))
                        {
                            temp = temp.Substring(1, temp.Length - 1);
                            strHtml = strHtml + temp;
                        }
                        else
                        {
                            strHtml = strHtml + item;
                        }




                    }

                    string Shareurl = jsonDoc["ShareURL"].ToString();
                    // The share title is read from Label1 when the command runs, not now; the URL
                    // is captured now.
                    TabMenuModel.tapSnowBallCommand = new Command(() => Share_Clicked("", this.Label1.Text, Shareurl));
                    // Clearing the context first makes the reassignment a real change, so bindings
                    // pick up the new share command.
                    BindingContext = null;
                    BindingContext = TabMenuModel;

                    var Css = "<style>.button { background-color: #008AD4; border: none;color: white;padding: 10px 32px; text - align: center;text - decoration: none;  display: inline-block;font-size: 16px;margin: 4px 2px;cursor: pointer;border: 0px solid red;border - radius: 10px 10px;;align-center = 'center'; " + "htmlSource.Html = strHtml; } ";



                    var S = "<script>" +
          "function invokeCSCode(data) {" +
              "try{ " +
                  "log('Sending Data:' + data);" +
                  "invokeCSharpAction(data); " +
              "}" +
              "catch (err) {" +
                  "log(err);" +
              "}" +
          "}" +
      "</script>";



                    // Wraps the text in a page with a fixed viewport, the fetched stylesheet link,
                    // full-width images and hidden scrollbars.
                    var html = ("<html> <head>" +

                    "<meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>" +
                    "</head>" + "<link href='" + css + "' rel='stylesheet'>" + "<body>" + "<style> img { width:100% !important; height: auto !important;} body {overflow-x: hidden;overflow-y: hidden;padding:0px 10px 10px 10px;height:100%; }" + "</style>" + strHtml + "</body>" + "</html>");

                    htmlSource.Html = html;

                    WebTestHtml.Source = htmlSource;

                    // Empty contact values are shown as a dash.
                    LbShow1.Text = jsonDoc["Address"].ToString() == "" ? "-" : jsonDoc["Address"].ToString();
                    LbShow2.Text = jsonDoc["Website"].ToString() == "" ? "-" : jsonDoc["Website"].ToString();
                    LbShow3.Text = jsonDoc["Email"].ToString() == "" ? "-" : jsonDoc["Email"].ToString();
                    LbShow4.Text = jsonDoc["Telephone"].ToString() == "" ? "-" : jsonDoc["Telephone"].ToString();
                }


                // A non-empty user id selects the title row with favourite icons, which show the
                // flag passed in. Otherwise the plain title row is shown.
                if (UserId.MyProperty != "")
                {
                    Label1_fav.Text = jsonDoc["Title"].ToString();
                    StackFirst.IsVisible = false;
                    StackFirst_Fav.IsVisible = true;
                    if (_Flag_Fav == true)
                    {
                        Fav_F.IsVisible = false;
                        Fav_T.IsVisible = true;

                    }
                    else
                    {
                        Fav_F.IsVisible = true;
                        Fav_T.IsVisible = false;

                    }
                }
                else
                {
                    Label1.Text = jsonDoc["Title"].ToString();
                    StackFirst.IsVisible = true;
                    StackFirst_Fav.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown as an alert with the exception message rather than closing
                // the page.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally { await PopupExtension.HideLoading(); }

        }
        /// <summary>
        /// Wraps the given content in a minimal page with the same viewport and no stylesheet, then
        /// loads it into the WebView.
        /// </summary>
        void LoadTestHtml(string pstrSomeInnerContentToDisplay)
        {
            WebTestHtml.Source = new HtmlWebViewSource
            {
                Html = @"<html>
                <head>
                      <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>
                </head>
                <body height='100%'>" + pstrSomeInnerContentToDisplay + @"</body>
           </html>"
            };
        }
        /// <summary>
        /// Loads the given source, clears the height request so the WebView can measure itself, and
        /// makes it visible.
        /// </summary>
        void WebTestHtml_Navigated(HtmlWebViewSource ele)
        {
            WebTestHtml.Source = ele;
            WebTestHtml.HeightRequest = -1;
            WebTestHtml.IsVisible = true;
        }



        /// <summary>
        /// Each of the four contact sections has two tap targets, a header and a row, bound to the
        /// same label and arrow. Tapping either one shows the label and turns the arrow to 180, or
        /// hides it and turns the arrow back to 0.
        /// </summary>
        private void lblClickFucntion()
        {



            this.Stk1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (this.LbShow1.IsVisible == false)
                    {


                        this.LbShow1.IsVisible = true;
                        this.Ar1.Rotation = 180;

                    }
                    else
                    {
                        this.LbShow1.IsVisible = false;


                        this.Ar1.Rotation = 0;

                    }

                })
            });


            this.stackAddress.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (this.LbShow1.IsVisible == false)
                    {


                        this.LbShow1.IsVisible = true;
                        this.Ar1.Rotation = 180;

                    }
                    else
                    {
                        this.LbShow1.IsVisible = false;


                        this.Ar1.Rotation = 0;

                    }

                })
            });






            this.Stk2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (this.LbShow2.IsVisible == false)
                    {


                        this.LbShow2.IsVisible = true;
                        this.Ar2.Rotation = 180;

                    }
                    else
                    {
                        this.LbShow2.IsVisible = false;


                        this.Ar2.Rotation = 0;

                    }

                })
            });



            this.stackWeb.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (this.LbShow2.IsVisible == false)
                    {


                        this.LbShow2.IsVisible = true;
                        this.Ar2.Rotation = 180;

                    }
                    else
                    {
                        this.LbShow2.IsVisible = false;


                        this.Ar2.Rotation = 0;

                    }

                })
            });




            this.Stk3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (this.LbShow3.IsVisible == false)
                    {


                        this.LbShow3.IsVisible = true;
                        this.Ar3.Rotation = 180;

                    }
                    else
                    {
                        this.LbShow3.IsVisible = false;


                        this.Ar3.Rotation = 0;

                    }

                })
            });



            this.stackEmail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (this.LbShow3.IsVisible == false)
                    {


                        this.LbShow3.IsVisible = true;
                        this.Ar3.Rotation = 180;

                    }
                    else
                    {
                        this.LbShow3.IsVisible = false;


                        this.Ar3.Rotation = 0;

                    }

                })
            });



            // The phone section also scrolls its header to the top when opened, without animation.
            this.Stk4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (this.LbShow4.IsVisible == false)
                    {


                        this.LbShow4.IsVisible = true;
                        this.Ar4.Rotation = 180;

                        await ScrollViewPri.ScrollToAsync(this.Stk4, ScrollToPosition.Start, false);

                    }
                    else
                    {
                        this.LbShow4.IsVisible = false;


                        this.Ar4.Rotation = 0;

                    }

                })
            });


            this.stackTel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (this.LbShow4.IsVisible == false)
                    {


                        this.LbShow4.IsVisible = true;
                        this.Ar4.Rotation = 180;

                        await ScrollViewPri.ScrollToAsync(this.Stk4, ScrollToPosition.Start, false);
                    }
                    else
                    {
                        this.LbShow4.IsVisible = false;


                        this.Ar4.Rotation = 0;

                    }

                })
            });


          
        }
        /// <summary>
        /// Adds or removes the favourite based on _Flag_Fav. FlagClick drops repeat taps until the
        /// request finishes, and since both branches catch their exceptions the flag is always
        /// reset at the end.
        /// </summary>
        private async void Fav_tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                if (_Flag_Fav == true)
                {

                    try
                    {


                        var paramPolicyId = new
                        {
                            PromotionId = _id,
                            UserId = UserId.MyProperty

                        };

                        var json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/RemoveFavouritePrivilege/", paramPolicyId);

                        // A null or empty response shows a generic retry alert and changes
                        // nothing.
                        if (json_save != null && json_save != "")
                        {
                            JObject jsonDoc = JObject.Parse(json_save);
                            // The output field is turned into text and parsed again with
                            // System.Json to read IsSuccess. A false value leaves the icons and
                            // list unchanged and shows no message.
                            JsonValue Data = JsonValue.Parse(jsonDoc["output"].ToString());

                            if ((bool)Data["IsSuccess"])
                            {
                                Fav_T.IsVisible = false;
                                Fav_F.IsVisible = true;
                                _data.Flag_Favourite = false;
                                _Flag_Fav = false;
                                _data.flag_check = true;

                                // Toggles the privilege in the caller's list by id. If an entry
                                // with the same id is present, the model is removed; otherwise it
                                // is added with flag_check set, for the caller to act on.
                                var temp_check = _ListResponse_Data.Where(w => w.PrivilegesId == _data.PrivilegesId).FirstOrDefault();
                                if (temp_check != null)
                                {

                                    _ListResponse_Data.Remove(_data);
                                }
                                else
                                {
                                    _ListResponse_Data.Add(_data);
                                }
                            }


                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                        }


                    }
                    catch (Exception ex)
                    {

                        await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                    }
                }
                else
                {
                    try
                    {
                        var paramPolicyId = new
                        {
                            PromotionId = _id,
                            UserId = UserId.MyProperty

                        };

                        var json_save = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/AddFavouritePrivilege/", paramPolicyId);

                        if (json_save != null && json_save != "")
                        {
                            JObject jsonDoc = JObject.Parse(json_save);
                            JsonValue Data = JsonValue.Parse(jsonDoc["output"].ToString());

                            if ((bool)Data["IsSuccess"])
                            {
                                Fav_T.IsVisible = true;
                                Fav_F.IsVisible = false;
                                _data.Flag_Favourite = true;
                                _Flag_Fav = true;
                                _data.flag_check = true;
                                // Same list toggle as in the remove branch, now with the favourite
                                // flag set to true.
                                var temp_check = _ListResponse_Data.Where(w => w.PrivilegesId == _data.PrivilegesId).FirstOrDefault();
                                if (temp_check != null)
                                {

                                    _ListResponse_Data.Remove(_data);
                                }
                                else
                                {
                                    _ListResponse_Data.Add(_data);
                                }
                            }


                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "OK");
                        }


                    }
                    catch (Exception ex)
                    {

                        await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                    }
                }




                // Reopens both the favourite and share actions once the request and any alert have
                // finished.
                FlagClick = true;
            }
        }


    }




}
