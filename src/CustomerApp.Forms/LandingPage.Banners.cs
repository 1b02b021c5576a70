/*
 * Part of the landing page that wires taps on two menu tiles, sizes the call and message icons by
 * device idiom, fills a banner carousel and routes a tapped banner to an in-app page, a login flow
 * or an outside link. The carousel and the tap handler each fetch the same banner list endpoint,
 * so a tap looks its banner up by ID in a freshly fetched list rather than in the carousel's
 * items. Both tile handlers share the FlagClick field to ignore repeated taps while a push is
 * pending. GetPolicy_Web wraps a policy lookup in a loading popup and shows an information popup
 * when the user has no policies.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using PanCardView;
using PanCardView.EventArgs;
using PanCardView.Processors;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp
{
    public partial class LandingPage : ContentPage, Controls.INavigationActionBarConfig
    {
        /// <summary>
        /// Each call adds one more tap recognizer to each of the two views, so calling it twice
        /// registers two commands per view.
        /// </summary>
        private void Click1()
        {
            StackPersonnal.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // FlagClick is cleared before the awaited push and set again afterwards, so
                    // taps that arrive while the page is being pushed find it false and do
                    // nothing.
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new Views.HappyLifeClub.HappyLifeClub(), false);
                        // The analytics event is sent only after the push has completed.
                        this.eventTracker.SendEvent("homepage", Utilitys.Utility.SetFirebaseAnalyticParam("click-menu-HAPPY LIFE CLUB", "homepage"));
                        EventTrackingModel myEvent = new EventTrackingModel
                        {
                            Event = TrackEventValue.happy_life_page_view.ToString(),
                            FormFields = new EventPageViewModel
                            {
                                Menu = TrackMenuValue.happy_life_club.ToString(),
                                Action = TrackActionValue.click_from_main_menu.ToString()
                            }
                        };

                        // The tracking call is not awaited, so FlagClick is restored without
                        // waiting for it to finish.
                        PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);

                        FlagClick = true;
                    }
                })
            });
            // This tile uses the same FlagClick as the one above, so a pending push from either
            // tile blocks taps on both.
            stackZero.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new Views.HappyLifeClub.PrivilegeV3(), false);
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Phones keep the defaults of 16 and 32. Tablets get the platform's default label size and
        /// a height of 40.
        /// </summary>
        void SetResponsive()
        {
            double font = 16;
            double VarHeightRequest = 32;

            if (Device.Idiom == TargetIdiom.Phone)
            {
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                font = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                VarHeightRequest = 40;
            }

            // The icons are 10 below the base height: 32 gives 22 on a phone, and 40 gives 30 on a
            // tablet.
            ImgIconCall.HeightRequest = VarHeightRequest - 10;
            ImgIconMessage.HeightRequest = VarHeightRequest - 10;
        }
        /// <summary>
        /// As an async void method it cannot be awaited by its caller, so every failure is caught
        /// here and the loading popup is hidden in finally on every path.
        /// </summary>
        async void GetPolicy_Web()
        {
            try
            {
                await Utilitys.Extensions.PopupExtension.ShowLoading();
                var paramPolicyId = new { NationId = PublicClass.UserId.MyProperty };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiEloan, "policys", paramPolicyId);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // Newtonsoft renders a JSON boolean true as "True", so this matches both a
                    // boolean true and the string "True".
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // The output is parsed again from its text form, which handles an output
                        // that arrives either as an object or as a string that holds JSON.
                        JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                        List<JToken> resource_Policy = JToken.Parse(resource["data"]["policys"].ToString()).ToList();
                        // An empty policies array means the user holds no policy. Only then is the
                        // information popup shown, after a one second delay.
                        if (resource_Policy.Count() == 0)
                        {
                            await Task.Delay(1000);
                            await Navigation.PushPopupAsync(new Views.CustomerProfile.PopupInformation(), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Missing keys in the response throw here as well, and the user sees the raw
                // exception message.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Requests banners 0 to 1000 in one call. The layout is hidden when the list is empty,
        /// null or fails to load.
        /// </summary>
        async Task RefreshDataBanner()
        {
            try
            {
                JsonValue jsonData = await publicClassApi.GetDataApiAsyncDrarelia(PublicClass.publicClassApi.UrlApiDrarelia + "api/v1/banners/list/0,1000");

                var bannerData = Newtonsoft.Json.JsonConvert.DeserializeObject<NewBannerModel[]>(jsonData.ToString());

                if (bannerData != null && bannerData.Any())
                {
                    LayoutBanner.IsVisible = true;
                    // The height is half the stored device width, giving a 2:1 banner: a width of
                    // 400 gives 200. A width that is not numeric throws and falls into the catch,
                    // which hides the banner.
                    var MaxWidth = double.Parse(PublicClass.WidthDevice.MyProperty);
                    var HeightRequest = (MaxWidth) / 2;
                    LayoutBanner.HeightRequest = HeightRequest;
                    MyCarouselView.HeightRequest = HeightRequest;
                    MyCarouselView.ItemsSource = bannerData;
                }
                else
                {
                    LayoutBanner.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                LayoutBanner.IsVisible = false;

                await DisplayAlert(
                    "แจ้งเตือน",
                    "พบข้อผิดพลาด ไม่สามารถแสดง Banner ได้" + System.Environment.NewLine + "กรุณาลองใหม่อีกครั้ง",
                    "OK"
                );
            }
        }

        private async void clickBanner(object sender, EventArgs e)
        {
            try
            {
                // The tapped parameter must be an int or null. Any other type throws here and is
                // reported by the alert below.
                var tapEventArgs = (TappedEventArgs)e;
                var parameter = (int?)tapEventArgs.Parameter;

                // With no connection the tap does nothing and shows no message.
                if (publicClassApi.CheckConnect())
                {
                    JsonValue jsonData = await publicClassApi.GetDataApiAsyncDrarelia(PublicClass.publicClassApi.UrlApiDrarelia + "api/v1/banners/list/0,1000");

                    var bannerData = Newtonsoft.Json.JsonConvert.DeserializeObject<NewBannerModel[]>(jsonData.ToString());

                    if (bannerData != null && bannerData.Any() && parameter.HasValue)
                    {
                        // The int? comparison is lifted, so only a banner whose ID equals the
                        // tapped value matches. A privilege ID takes precedence over an activity
                        // ID, and a URL is used only when both are null.
                        NewBannerModel SelectBanner = bannerData.Where(w => w.ID == parameter).FirstOrDefault();
                        if (SelectBanner != null)
                        {
                            if (SelectBanner.PrivilegeID != null)
                            {
                                FunctionLogin function = new FunctionLogin();
                                // The privilege ID is written to a shared static property before
                                // the login navigation starts with the "PrivilegeDetailDeep" key.
                                PublicClass.PrivilegeIdDetail.MyProperty = SelectBanner.PrivilegeID.ToString();
                                // Uses the application's main page navigation, not this page's
                                // Navigation.
                                await function.ShowNavigationLoginAsync(Application.Current.MainPage.Navigation, "PrivilegeDetailDeep");
                            }
                            else if (SelectBanner.ActivityID != null)
                            {
                                await Navigation.PushAsync(new Views.HappyLifeClub.HappyEventDetail(SelectBanner.ActivityID.Value));
                            }
                            else
                            {
                                if (SelectBanner.URL.IsNotNull())
                                {

                                    var urlCheck = SelectBanner.URL;

                                    // The URL checks are ordinal, case-sensitive substring tests
                                    // applied in order, and the first match wins. For example,
                                    // ".../weblanding/covid19" takes the covid19 branch before the
                                    // generic weblanding one, and any URL containing both
                                    // "campaign" and "usession" goes to LandingPageBanner.
                                    if (urlCheck.Contains("campaign") && urlCheck.Contains("usession"))
                                    {
                                        await Navigation.PushAsync(new Views.LandingPageBanner(SelectBanner.URL));
                                    }
                                    else if (urlCheck.Contains("weblanding/covid19"))
                                    {
                                        FunctionLogin function = new FunctionLogin();
                                        await function.ShowNavigationLoginUrlAsync(Navigation, "covid19", false);
                                    }
                                    else if (urlCheck.Contains("CashlessPaperless"))
                                    {
                                        // A signed-in user has an access token fetched for them.
                                        // Without a user ID, the banner URL opens as given.
                                        if (UserId.MyProperty != null)
                                        {
                                            var paramNameId = new { NationId = UserId.MyProperty };
                                            var dataEvent = await publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService, "lornevia/GetCashlessPaperless/", paramNameId);
                                            JObject jsonsORDER_REF = JObject.Parse(dataEvent);
                                            if (jsonsORDER_REF != null)
                                            {
                                                // Requires a status of True and an output whose text
                                                // is not "null". If a nested token is absent, no
                                                // page is pushed.
                                                if (jsonsORDER_REF["status"].ToString() == "True" && jsonsORDER_REF["output"].ToString() != "null")
                                                {
                                                    JToken resourceORDER_REF = JToken.Parse(jsonsORDER_REF["output"].ToString());
                                                    if (resourceORDER_REF != null)
                                                    {
                                                        JToken resource = JToken.Parse(resourceORDER_REF["Data"].ToString());
                                                        if (resource != null)
                                                        {
                                                            var success = resource["AccessToken"].ToString();
                                                            if (success != null)
                                                            {
                                                                // The access token is appended directly to the
                                                                // cashless base URL.
                                                                await Navigation.PushAsync(new Views.WebLanding(PublicClass.publicClassApi.UrlCashlessPaperless + success));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            await Navigation.PushAsync(new Views.WebLanding(SelectBanner.URL));
                                        }
                                    }
                                    //เช็คว่าเป็น url webview หรือไม่
                                    else if (urlCheck.Contains("weblanding"))
                                    {
                                        await Navigation.PushAsync(new Views.WebLanding(SelectBanner.URL));
                                    }
                                    else if (urlCheck.Contains("reward_announce"))
                                    {
                                        await Navigation.PushAsync(new Views.HappyLifeClub.ActivityPage());
                                    }
                                    else
                                    {
                                        // Any other URL is handed to the system to open. A
                                        // relative or malformed URL makes the Uri constructor
                                        // throw, and the catch below reports it.
                                        Device.OpenUri(new Uri(SelectBanner.URL));
                                    }
                                }
                            }

                            // Runs for every matched banner, even when its URL is null and nothing
                            // was opened. The banner title is built into the event name.
                            this.eventTracker.SendEvent("homepage", Utilitys.Utility.SetFirebaseAnalyticParam("click-banner-" + SelectBanner.Title, "homepage"));
                            EventTrackingModel myEvent = new EventTrackingModel
                            {
                                Event = "Innovation-interest-herobanner"
                            };
                            // Not awaited, like the tracking call in Click1.
                            PublicClass.publicClassApi.EventTrackingApiAsync(myEvent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
        }

        /// <summary>
        /// Starts the login flow with the "Privilege" key, using this page's Navigation.
        /// </summary>
        async void CustomerTier_Tapped(object sender, EventArgs e)
        {
            FunctionLogin function = new FunctionLogin();
            await function.ShowNavigationLoginAsync(Navigation, "Privilege");
        }
    }
}
