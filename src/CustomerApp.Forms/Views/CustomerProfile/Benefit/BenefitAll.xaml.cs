/*
 * Shows a signed-in user's rider benefits as cards built in code from one service call. Each time
 * the page appears and a connection is available, RefreshData posts the user id, unwraps the
 * nested JSON reply and rebuilds two stacks. MainStack gets one collapsible card per benefit
 * group, and MainStack2 gets one plain title and value card per plan. A loading popup covers the
 * request, and failures end in an alert. Separately, the constructor wires a tap on LabelPayMent2
 * that opens the Benefits page and records two tracking events, with FlagClick blocking repeat
 * taps while that runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Utilitys;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.PlatformConfiguration;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
	public partial class BenefitAll : ContentPage
	{
		/// <summary>
		/// Resolved through DependencyService in the constructor and used only by the LabelPayMent2
		/// tap handler to send the analytics event.
		/// </summary>
		private IEventTracker eventTracker;

		public BenefitAll()
		{
			InitializeComponent();

			// Keeps the page content inside the iOS safe area, so it is not drawn under the status
			// bar or the notch.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The menu model is built for this page under the name "BenefitAll" and then hidden
            // right away, so this page shows no tab menu.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "BenefitAll", this, true);
            TabMenuModel.Showmenu = false;

			eventTracker = DependencyService.Get<IEventTracker>();

			Responsive();

			// Tapping this label leaves the page for the Benefits page and then logs the visit
			// both to the app's tracking API and to the analytics tracker.
			LabelPayMent2.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(async () => 
				{
					// FlagClick is cleared before the navigation is awaited and set again only
					// after both events are sent. A second tap during that window finds it false
					// and does nothing, so Benefits is not pushed twice.
					if(FlagClick)
					{
                        FlagClick = false;
                        await Navigation.PushAsync(new Benefits());

                        EventTrackingModel myEvent = new EventTrackingModel()
                        {
                            Event = TrackEventValue.happy_life_page_view.ToString(),
                            FormFields = new EventPageViewModel
                            {
                                Menu = TrackMenuValue.policy_benefits_details.ToString(),
                                Action = TrackActionValue.click_from_policy_benefits.ToString()
                            }
                        };
                        // The returned task is not awaited, so the handler goes straight on to the
                        // analytics call.
                        publicClassApi.EventTrackingApiAsync(myEvent);

						eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam($"click-policy_benefit_tab-ผลประโยชน์แยกตามกรมธรรม์", "insurance_benefits"));
						FlagClick = true;
					}
				})
			});
		}

		/// <summary>
		/// Only tablets change the title row, which becomes 65 high; phones keep the height set in
		/// the XAML.
		/// </summary>
		private void Responsive()
		{
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				RowTitle.Height = 65;
			}
		}


        /// <summary>
        /// Starts true so the first tap on LabelPayMent2 is accepted.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Receives the tappable header StackLayout of every group card that
        /// DisplayDATA_GROUPING_ARRAY_HEAD builds, in build order.
        /// </summary>
        List<StackLayout> stkColl = new List<StackLayout>();
        /// <summary>
        /// Declared async void and called from OnAppearing without await, so the caller never waits
        /// for it. Every failure is handled inside through the catch and finally blocks.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                // The finally block hides this popup on every exit: success, the early return on a
                // failed ProcessResult, and the catch.
                await PopupExtension.ShowLoading();

                var param2 = new
                {
                    NAME_ID = UserId.MyProperty,
                };

                // Sends the user id as NAME_ID. The reply is a JSON string that is parsed whole;
                // text that is not valid JSON throws and ends in the catch alert.
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetDataRiderBenefitByNameId/", (param2));
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    // The reply has two layers. The outer "status" must print as "True", and a
                    // JSON boolean true does. Its "output" is parsed again as its own JSON
                    // document, for example {"status":true,"output":"{...}"}. If the outer status
                    // is anything else, nothing is rebuilt and no alert is shown.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());

                        if (resourceSer != null)
                        {
                            // The inner success flag is compared after lower-casing, so both
                            // "True" and "true" pass.
                            if (resourceSer["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {
                                JToken DATA_GROUPING_ARRAY = resourceSer["DATA_RIDER_BENEFIT_HEALTH_GROUPING_Coll"];
                                // Old group cards are removed before rebuilding, so a page that
                                // appears again does not show duplicates.
                                MainStack.Children?.Clear();
                                // A grouping value that prints as empty, such as a JSON null or
                                // "", hides MainStack instead of adding cards.
                                if (DATA_GROUPING_ARRAY.ToString() != "")
                                {
                                    if (DATA_GROUPING_ARRAY.Count() > 0)
                                    {
                                        for (var i = 0; i < DATA_GROUPING_ARRAY.Count(); i++)
                                        {
                                            // Each group element holds its own GROUP_BENEFIT
                                            // array, which is mapped into typed rows. The index i
                                            // is passed on and becomes the card's ClassId.
                                            JToken GROUP_BENEFIT = DATA_GROUPING_ARRAY[i]["GROUP_BENEFIT"];
                                            var GROUP_BENEFIT_LISTS = JsonConvert.DeserializeObject<List<GROUP_BENEFIT_MODEL>>(GROUP_BENEFIT.ToString());
                                       
                                            DisplayDATA_GROUPING_ARRAY_HEAD(GROUP_BENEFIT_LISTS, i);
                                        }
                                    }
                                }
                                else
                                {
                                    MainStack.IsVisible = false;
                                }

                                // The plan section is handled on its own after the grouping
                                // section. Each element gives PLAN_TITLE and STR_SUMM_DTL to one
                                // card, and an empty value here hides nothing.
                                JToken DATA_BENEFIT_ARRAY = resourceSer["DATA_RIDER_BENEFIT_ARRAY"];
                                MainStack2.Children?.Clear();
                                if (DATA_BENEFIT_ARRAY.ToString() != "")
                                {
                                    if (DATA_BENEFIT_ARRAY.Count() > 0)
                                    {
                                        for (var i = 0; i < DATA_BENEFIT_ARRAY.Count(); i++)
                                        {
                                            string title = DATA_BENEFIT_ARRAY[i]["PLAN_TITLE"].ToString();
                                            string value = DATA_BENEFIT_ARRAY[i]["STR_SUMM_DTL"].ToString();
                                            DisplayDATA_BENEFIT_ARRAY(title, value);
                                        }
                                    }
                                }


                            }
                            else
                            {
                                // Shows the service's own ErrorMessage. The return skips rendering
                                // the plan section, but the finally block still hides the loading
                                // popup.
                                await DisplayAlert("แจ้งเตือน", resourceSer["ProcessResult"]["ErrorMessage"].ToString(), "OK");
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors, missing keys read through the indexers, and call failures all end
                // here, with the exception message shown to the user.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                return;
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// The property names match the JSON keys so Json.NET can fill them. The cards display only
        /// DESC_GROUP_BENEFIT and STR_SUMM_BENEFIT.
        /// </summary>
        public class GROUP_BENEFIT_MODEL
        {
            public String GROUP_BENEFIT { get; set; }
            public String SUMM_BENEFIT { get; set; }
            public String DESC_GROUP_BENEFIT { get; set; }
            public String STR_SUMM_BENEFIT { get; set; }
        }


        /// <summary>
        /// Known codes map to Thai category labels and "" maps to "-". Any other code comes back
        /// unchanged, so "ICU" gets its label while "XYZ" stays "XYZ".
        /// </summary>
        string GetTextByCode(string Code)
        {
            switch(Code)
            {
                case "RAB":
                    Code = "หมวดค่าห้องค่าอาหาร ต่อวัน:"; 
                    break;
                case "DVF":
                    Code = "หมวดค่าแพทย์เยี่ยม ต่อวัน:";
                    break;
                case "ICU":
                    Code = "หมวดค่าห้องค่าห้อง ไอ.ซี.ยู ต่อวัน:";
                    break;
                case "":
                    Code = "-";
                    break;
            }
            return Code;
        }
        
        /// <summary>
        /// Builds one card from one group. datas[0] is the always-visible header, and every later
        /// item becomes a detail row hidden until the header is tapped. datas[0] is read without a
        /// check, so an empty list throws, and RefreshData's catch turns that into an alert.
        /// </summary>
        void DisplayDATA_GROUPING_ARRAY_HEAD(List<GROUP_BENEFIT_MODEL> datas, int stkIndex)
        {
            var GridRad = new Controls.GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#f9f9f9"),
            };

            // Row 0 holds the header. The details go into row 1 further down, and Grid adds that
            // row automatically even though only one row is defined here.
            var main = new Grid()
            {
                ClassId = stkIndex.ToString(),
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#f9f9f9"),
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }, //Head สีฟ้า

                }
            };



            var stackmain = new StackLayout();

            main.Children.Add(stackmain, 0, 0);
            Grid.SetColumnSpan(stackmain, 3);

            Image imgColl;
            //Head HEADER_PROUDUCT_GROUP.
            {
                // The header is three equal columns: description on the left, summary in the
                // middle, and the arrow on the right. The blue BoxView spans all three as the
                // background.
                var stk = new Grid()
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }, //สี

                    }
                };

                var boxviewA = new BoxView
                {
                    BackgroundColor = Color.FromHex("#4fc3f7"),
                };


                stk.Children.Add(boxviewA, 0, 0);
                Grid.SetColumnSpan(boxviewA, 3);



                stk.Children.Add(new Label
                {
                    Text = datas[0].DESC_GROUP_BENEFIT.ToString(),
                    TextColor = Color.White,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                }, 0, 0);

                stk.Children.Add(new Label
                {
                    Text = datas[0].STR_SUMM_BENEFIT.ToString(),
                    TextColor = Color.White,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                }, 1, 0);

                // Kept in a variable so the tap handler below can rotate it and show whether the
                // card is open.
                imgColl = new Image
                {
                    Source = ImageSource.FromFile("ArrowBlue"),
                    HeightRequest = 10,
                    WidthRequest = 10,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                };
                stk.Children.Add(imgColl, 2, 0);


                stackmain.Children.Add(stk);
            }

            // Starts hidden, so every group card first appears collapsed.
            var stkMain = new StackLayout()
            {
                IsVisible = false,
            };


            main.Children.Add(stkMain, 0, 1);
            Grid.SetColumnSpan(stkMain, 3);
            var stkData = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#f9f9f9"),
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                   
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }, 

                }

            };

            // Starts at 1 because datas[0] is already the header. Item i goes to row i-1, and
            // backgrounds alternate from #f2f2f2. For example, three items give the header from
            // datas[0], a #f2f2f2 row for datas[1] and a GhostWhite row for datas[2].
            for (var i = 1; i <datas.Count; i++)
            {
                var boxview = new BoxView
                {
                    BackgroundColor = ((i - 1) % 2 == 0 ? Color.FromHex("#f2f2f2") : Color.GhostWhite),
                };


                stkData.Children.Add(boxview, 0, i-1);
                Grid.SetColumnSpan(boxview, 2);


                stkData.Children.Add(new Label
                {
                    Text = datas[i].DESC_GROUP_BENEFIT.ToString(),
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                }, 0, i-1);

                stkData.Children.Add(new Label
                {
                    Text = datas[i].STR_SUMM_BENEFIT.ToString(),
                    TextColor = Color.FromHex("#004D9D"),
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                }, 1, i - 1);
            }

            stkMain.Children.Add(stkData);


            stkColl.Add(stackmain);

            // Only the header responds to taps. Each tap flips the detail visibility and turns the
            // arrow 180 degrees when open and back to 0 when closed, and each card toggles on its
            // own.
            stackmain.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (!stkMain.IsVisible)
                    {
                        stkMain.IsVisible = true;
                        imgColl.Rotation = 180;
                    }
                    else
                    {
                        stkMain.IsVisible = false;
                        imgColl.Rotation = 0;
                    }
                })
            });
            GridRad.Children.Add(main);
            // Cards are appended in the order the service returned the groups.
            MainStack.Children.Add(GridRad);
        }


        /// <summary>
        /// Builds a single-row card with no expand behaviour: the plan title on the left and the
        /// summary text on the right, in white on the same blue band as the group headers.
        /// </summary>
        void DisplayDATA_BENEFIT_ARRAY(string text, string value)
        {
            var GridRad = new Controls.GridRadius
            {
                BorderWidth = 2,
                RoundedCornerRadius = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#f9f9f9"),
            };

            var main = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#f9f9f9"),
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }, //Head สีฟ้า

                }
            };


            {
                var boxviewA = new BoxView
                {
                    BackgroundColor = Color.FromHex("#4fc3f7"),
                };


                main.Children.Add(boxviewA, 0, 0);
                Grid.SetColumnSpan(boxviewA, 2);

                main.Children.Add(new Label
                {
                    Text = text,
                    TextColor = Color.White,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                }, 0, 0);

                main.Children.Add(new Label
                {
                    Text = value,
                    TextColor = Color.White,
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = Device.Idiom == TargetIdiom.Tablet ?
                    new Thickness(12) : new Thickness(10),
                }, 1, 0);

            }

            GridRad.Children.Add(main);
            MainStack2.Children.Add(GridRad);
        }



		/// <summary>
		/// Runs on every appearance, including returns from the Benefits page, so the data is
		/// fetched again each time.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (!publicClassApi.CheckConnect())
			{
				// With no connection, only the internet popup is shown, and the stacks keep
				// whatever they held before.
				await Navigation.PushPopupAsync(new PopUpInternetPage());
			}
			else
			{
                RefreshData();
			}
		}
    }
}
