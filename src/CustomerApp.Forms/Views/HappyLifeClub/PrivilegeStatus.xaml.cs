/*
 * Checks whether the member may use the privilege selected elsewhere in the app, and issues a code
 * for it. Each time the page appears, RefData first has GetName_SureName load the member's name,
 * member number and barcode from the Happy service into fields. It then posts those, with the
 * stored privilege and user ids, to the check endpoint. Depending on the reply it replaces this
 * page with PrivilegeCard, shows one of two panels, or leaves the page. The OK button posts the
 * same payload to the confirm endpoint and opens PrivilegeCode, and the other button rebuilds the
 * navigation stack so the user lands on PrivilegeV3.
 */
using CustomerApp.Controller;
using CustomerApp.PublicClass;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivilegeStatus : ContentPage
	{
        private JToken JObjectData;
        /// <summary>
        /// Blocks a second tap from running the stack rewrite again while the first one is still
        /// awaiting PopAsync.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// These four fields start empty and are filled only by GetName_SureName; both the check
        /// and confirm requests send them, so RefData must load them before OK is used.
        /// </summary>
        private string name = "";
        private string surname = "";
        private string iDCard_no = "";
        private string member_no = "";
        private string _code = "";

        public PrivilegeStatus()
        {
            InitializeComponent();

            // Keeps the page content inside the iOS safe area, clear of the notch and home
            // indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PrivilegeStatus", this, true, false, false);

            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                stackIn.Margin = new Thickness(10, 60, 10, 10);
            }

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                stackIn.Margin = new Thickness(10, 60, 10, 10);
                gridText.Margin = new Thickness(70,0,30,0);
                lbe1.Margin = new Thickness(0, 45, 0, 25);
            }

            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                stackIn.Margin = new Thickness(10, 60, 10, 10);
                gridText.Margin = new Thickness(70, 0, 30, 0);
                lbe1.Margin = new Thickness(0, 45, 0, 25);
                btNextPrivilege2.WidthRequest = 220;
            }

            // The lambda drops the returned task, so the handler returns at once and the async
            // work continues on its own.
            btOk.Clicked += (s, e) => btOk_ClickedAsync();
            btNextPrivilege2.Clicked += BtNextPrivilege_Clicked;
        }

        private async void BtNextPrivilege_Clicked(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // With a stack of [Root, A, this] only A is removed; with [Root, A, B, this] both
                // B and A are removed, because index Count - 2 always points at the page directly
                // under this one.
                if (Navigation.NavigationStack.Count == 3)
                {
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                }
                else
                {
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                }

                // PrivilegeV3 goes directly beneath this page, and the pop then removes this page,
                // so the user sees PrivilegeV3 on top of the trimmed stack.
                Navigation.InsertPageBefore(new PrivilegeV3(), this);
                await Navigation.PopAsync();

                FlagClick = true;

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including the return from PrivilegeCode, so the privilege
            // is checked again each time.
            RefData();
        }

        private async void RefData()
        {
            // A false result means the member details could not be loaded (an alert may already
            // have been shown), so the page is closed rather than sending a request with empty
            // names.
            bool results = await GetName_SureName();

            if (results)
            {
                try
                {
                    var data = new
                    {
                        privilege_id = PublicClass.PrivilegeID.MyProperty.ToString(),
                        member_id = PublicClass.UserId.MyProperty.ToString(),
                        f_name = name,
                        l_name = surname,
                        id_card_no = iDCard_no,
                        member_no = this.member_no,
                    };

                    var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiEddy, "api/v1/privileges2/check/", data);
                    JObject jsonDoc = JObject.Parse(jsonDocs);

                    if (jsonDoc != null)
                    {
                        if (jsonDoc["result"].ToString() == "True")
                        {
                            // Type 1 gets the card page; type 2 stays here and shows the stackIn
                            // panel, where OK requests a code.
                            if (jsonDoc["type"].ToString() == "1")
                            {
                                // When this page is on top, Last() is this page, so PrivilegeCard
                                // takes its place and the pop removes this page without animation.
                                Navigation.InsertPageBefore(new PrivilegeCard(), Navigation.NavigationStack.Last());
                                await Navigation.PopAsync(false);
                            }

                            else if (jsonDoc["type"].ToString() == "2")
                            {
                                stackIn.IsVisible = true;
                                stackIn2.IsVisible = false;
                            }
                        }

                        else if (jsonDoc["result"].ToString() == "False")
                        {
                            stackIn.IsVisible = false;
                            stackIn2.IsVisible = true;
                        }
                    }

                }
                catch (Exception)
                {
                    // Any failure in the request, the parse or the field lookups leaves the page
                    // silently, with no alert.
                    await Navigation.PopAsync(false);
                }

            }
            else
            {
                await Navigation.PopAsync(false);
            }
        }

        private async void btOk_ClickedAsync()
        {
            // Cleared first so that a failed or negative confirm leaves it empty and no
            // PrivilegeCode page is pushed.
            _code = "";
            await GetCode();
            if (_code != "")
                await Navigation.PushAsync(new PrivilegeCode(_code),false);
        }

        private async Task GetCode()
        {
            try
            {
                var data = new
                {
                    privilege_id = PublicClass.PrivilegeID.MyProperty.ToString(),
                    member_id = PublicClass.UserId.MyProperty.ToString(),
                    f_name = name,
                    l_name = surname,
                    id_card_no = iDCard_no,
                    member_no = this.member_no,
                };

                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiEddy, "api/v1/privileges2/confirm/", data);
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["result"].ToString() == "True")
                    {
                        // An empty code becomes "-" so that a successful confirm still counts as
                        // non-empty and opens PrivilegeCode.
                        _code = jsonDoc["code"].ToString() == ""? "-" : jsonDoc["code"].ToString();
                    }
                }

            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
                // After the alert the page is closed; _code stays empty, so the caller pushes
                // nothing.
                await Navigation.PopAsync(false);
            }
        }

        bool permisStatus = true;
        private async Task<bool> GetName_SureName()
        {
            try
            {
                var paramUserId = new
                {
                    User_ID = PublicClass.UserId.MyProperty,
                };

                // The payload sends the raw user id, unlike the privilege requests, which send it
                // as a string.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetBarcodeDetail/", paramUserId);

                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // The output field holds JSON text, so it is parsed a second time to reach
                        // the member fields.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());

                        // An empty member number means no membership; the service MESSAGE is then
                        // shown and false is returned.
                        if (resourceSer["MEMBER_NO"].ToString() != "")
                        {
                            string fullName = resourceSer["CUSTOMER_NAME"].ToString() == ""? "N N" : resourceSer["CUSTOMER_NAME"].ToString();

                            // Splits on single spaces: "Somchai Jaidee Extra" gives name "Somchai"
                            // and surname "Jaidee", with the rest dropped; "Somchai" alone gives
                            // surname "N".
                            string[] splitFullname = fullName.Split(' ');

                            name = splitFullname[0];
                            surname = splitFullname.Length > 1 ? splitFullname[1] : "N";
                            member_no = resourceSer["MEMBER_NO"].ToString() == "" ? "N" : resourceSer["MEMBER_NO"].ToString();
                            iDCard_no = resourceSer["BARCODE"].ToString() == "" ? "N": resourceSer["BARCODE"].ToString();

                            return true;
                        }
                        else
                        {
                            if (resourceSer["CAN_REGISTER_HAPPY_LIFE_FLG"].ToString() == "Y")
                            {
                                await DisplayAlert("แจ้งเตือน", resourceSer["MESSAGE"].ToString(), "OK");
                            }
                            else
                            {
                                await DisplayAlert("แจ้งเตือน", resourceSer["MESSAGE"].ToString(), "OK");
                            }

                            return false;
                        }
                    }

                    return false;
                }

                return false;

            }
            catch
            {
                // Network or parse errors give false with no alert, and RefData then closes the
                // page.
                return false;
            }
        }
    }
}
