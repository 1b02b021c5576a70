/*
 * Popup page that asks the touchpoint API for a survey link and opens it in a web view page, then
 * closes itself. Constructors only store their inputs; CheckSurveyData reads the policy id and
 * key, so it needs the two-argument constructor and must be called separately. Any exception shows
 * an alert, and the loading indicator is hidden on every path.
 */
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupTouchPoint : Rg.Plugins.Popup.Pages.PopupPage
    {

        string _touchpointKey = "";
        string _policy_Id;
        string _Url;


        public PopupTouchPoint()
        {
            InitializeComponent();


            // Only this constructor starts the loading animation.
            ImgLoading.Source = "loading.gif";
            ImgLoading.IsAnimationPlaying = true;

        }

        public PopupTouchPoint(string policy_Id, string touchpointKey)
        {
            InitializeComponent();

            _policy_Id = policy_Id;
            _touchpointKey = touchpointKey;

        }
        public PopupTouchPoint(string Url)
        {
            InitializeComponent();

            _Url = Url;
            ShowTouchPoint(_Url);
        }

        public async void ShowTouchPoint(string StUrl)
        {

        }
        public async void CheckSurveyData()
        {
            try
            {
                await PopupExtension.ShowLoading();

                // The key goes first and the policy id second.
                BaseParameters<string, string> param = new BaseParameters<string, string>(_touchpointKey, _policy_Id);
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlTouchpoint, "Getlink", param);

                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {

                    // "output" holds JSON as a string, so it is parsed a second time to read
                    // "link".
                    string Url = JObject.Parse(jsonDoc["output"].ToString())["link"].ToString();
                    string string_Head = "แบบสำรวจความพึงพอใจ";
                    await Task.Delay(2000);
                    await Navigation.PushAsync(new WebViewEloan_Ewithdraw(Url, string_Head), false);

                    // The popup is dismissed after the web view page is pushed; the PopAsync call
                    // is not awaited.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PopupNavigation.Instance.PopAsync();
                    });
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
    }
}
