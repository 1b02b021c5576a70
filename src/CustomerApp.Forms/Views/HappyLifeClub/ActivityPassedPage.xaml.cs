/*
 * Loads the user's past activities from the happy service and shows each one as a row in
 * MainStack, with a title and a button that opens a detail page. The constructor adjusts the
 * layout for tablets, starts RefreshData without awaiting it, and wires three tap targets that
 * each pop this page. The response is parsed twice: an outer status envelope, then an "output"
 * string that holds the real payload. The FlagClick field is shared by every navigation handler
 * here, so a tap that arrives while one navigation is still being awaited is ignored.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace CustomerApp.Views.HappyLifeClub
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPassedPage : ContentPage
    {
        /// <summary>
        /// Set to false just before a navigation await and back to true after it, so repeated taps
        /// cannot push or pop twice.
        /// </summary>
        private bool FlagClick = true;

        public ActivityPassedPage()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                RowHeader.Height = 55;
                MainStack.Margin = new Thickness(45, 0, 45, 0);
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                RowHeader.Height = 55;
                MainStack.Margin = new Thickness(45, 10, 45, 20);
                // This second assignment replaces the first, so iOS tablets end up with the same
                // margin as Android tablets.
                MainStack.Margin = new Thickness(45, 0, 45, 0);
            }

            // RefreshData is async void, so the constructor carries on and registers the gestures
            // while the request is still running. Its exceptions are caught inside it.
            RefreshData();
            btnBack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }

                })
            });


            bx1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }

                })
            });
            lbRewardNew.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }

                })
            });
        }

        async void RefreshData()
        {

            try
            {
                await PopupExtension.ShowLoading();

                // The request is posted with a null body, and the raw response string is parsed
                // below.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/getReward", null);

                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // Json.NET renders a boolean true as "True", so a status of true passes this
                    // string comparison.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // "output" holds JSON text rather than an object, so it needs a second
                        // parse.
                        var objectHappyLifeResourceSer = jsonDoc["output"].ToString();

                        JObject resourceSer = JObject.Parse(objectHappyLifeResourceSer);

                        // If ProcessResult.Successed is not "True", no rows are added and no
                        // message is shown.
                        if (resourceSer["ProcessResult"]["Successed"].ToString() == "True")
                        {
                            // A JSON null collection gives a null list and leads to the alert
                            // below. An empty array gives an empty list, which adds no rows and
                            // shows no alert.
                            var results = JsonConvert.DeserializeObject<List<Activity_Model>>(resourceSer["PASSED_ACTIVITY_Collection"].ToString());

                            if(results != null)
                            {
                                foreach (var items in results)
                                {
                                    MainStack.Children.Add(CreateDesignStack(items));
                                }
                            }else
                            {
                                // The alert is awaited before the pop, so the user dismisses it
                                // first and is then returned to the previous page.
                                await DisplayAlert("แจ้งเตือน", "ยังไม่มีกิจกรรมที่ผ่านมา", "ตกลง");
                                await Navigation.PopAsync();
                            }


                        }


                    }

                }


            }
            catch (Exception ex)
            {
                // A missing key, such as an absent "status", throws here as a null reference and
                // is reported through the exception message rather than a specific error.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                // This runs on every path, including after the pop, so the loading popup is not
                // left on screen.
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Each item becomes a vertical stack made of a horizontal row holding the title and the
        /// list button, followed by a one-unit divider line.
        /// </summary>
        StackLayout CreateDesignStack(Activity_Model item)
        {
            StackLayout mainStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            StackLayout displayStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            mainStackLayout.Children.Add(displayStack);


            #region [Items]
            Label lbHeadTitle = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = item.HEAD_TITLE,
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["labelStyle"],
                TextColor = Color.FromHex("0057a8")
            };
            displayStack.Children.Add(lbHeadTitle);

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                lbHeadTitle.Margin = new Thickness(0, 15, 0, 15);
            }

            Button ButtonList = new Button()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "ดูรายชื่อ",
                BackgroundColor = Color.FromHex("0057a8"),
                TextColor = Color.White,
                BorderRadius = 6,
                Style = (Style)Application.Current.Resources["buttonStyle"]
            };
            displayStack.Children.Add(ButtonList);

            // On Android, every idiom except a tablet gets the fixed 80 by 35 button size. Android
            // tablets keep the size that comes from the button style.
            if (Device.RuntimePlatform == "Android") {
                if (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.TV ||
                Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.Watch)
                {
                    ButtonList.WidthRequest = 80;
                    ButtonList.HeightRequest = 35;
                }
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                ButtonList.WidthRequest = 80;
                ButtonList.HeightRequest = 35;
            }

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                ButtonList.WidthRequest = 80;
                ButtonList.HeightRequest = 35;
            }


            // The negative side margins let the divider reach past the row's edges. Android
            // tablets widen it to -60 to cover their larger page margin.
            BoxView bx10 = new BoxView() { HeightRequest = 1, Margin = new Thickness(-15, 0, -15, 0), BackgroundColor = Color.WhiteSmoke};
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                bx10.Margin = new Thickness(-60, 0, -60, 0);
                lbHeadTitle.Margin = new Thickness(0, 15, 0, 15);
            }
            mainStackLayout.Children.Add(bx10);
            #endregion

            // The lambda captures this item, so each row's button opens its own activity.
            ButtonList.Clicked += (s, e) => ButtonList_Clicked(item);
            return mainStackLayout;
        }

        async void ButtonList_Clicked(Activity_Model item)
        {
            if (FlagClick == true)
            {
                FlagClick = false;
                // The detail page is pushed without animation, and FlagClick stays false until the
                // push completes.
                await Navigation.PushAsync(new ActivityPassedDetailPage(item), false);
                FlagClick = true;
            }
        }
    }
}
