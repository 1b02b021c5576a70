/*
 * Shows the signed-in user's compensated-claim history for a date range and lets them open the
 * detail page for any claim. The constructor fills the year picker and wires the taps. The search
 * button, via Con_SelectedIndexChanged, and OnAppearing both store a range in SDate/EDate and call
 * RefreshData. RefreshData posts that range and the user id to the claims API, parses the JSON
 * into HistoryClaimModel items and passes them to CreateTableDesign, which rebuilds GridClaim row
 * by row. FlagCall gates RefreshData and is cleared when the page disappears, while the static
 * FlagClick blocks repeated navigation taps.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static CustomerApp.Utilitys.Extensions.PopupExtension;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimCompensated
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HistoryClaim2 : ContentPage
	{
		/// <summary>
		/// Resolved once in the constructor and used only to log the back-link tap in
		/// LabelPayMent_Clicked.
		/// </summary>
		IEventTracker eventTracker;
		/// <summary>
		/// Gate for RefreshData. It is cleared while a request is running and again by
		/// OnDisappearing, and set back to true only after a request completes normally or when the
		/// search button is tapped.
		/// </summary>
		bool FlagCall = true;
		/// <summary>
		/// Start and end of the last requested range, already formatted by PublicClassConvert.
		/// OnAppearing reuses them when the page shows again.
		/// </summary>
		string SDate = "";
		string EDate = "";

		public HistoryClaim2 ()
		{
			InitializeComponent ();

            On<iOS>().SetUseSafeArea(true);
			// Builds the shared menu model for this page under the key "HistoryClaim2", then hides
			// it straight away.
			TabMenuModel = MainControl.SetResposiveMainMenu (TabMenuModel, Navigation, "HistoryClaim2",this);
			TabMenuModel.Showmenu = false;

            eventTracker = DependencyService.Get<IEventTracker>();

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The back label pops this page instead of opening a new one; see
            // LabelPayMent_Clicked.
            tapGestureRecognizer.Tapped += (s, e) => LabelPayMent_Clicked();
            LabelPayMent.GestureRecognizers.Add(tapGestureRecognizer);

            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) => {
                Device.OpenUri(new Uri("https://smartportal.example/sites/customer"));
            };
            LbUrl.GestureRecognizers.Add(tapGestureRecognizer2);

            Responsive();

            // If the device calendar returns a Gregorian year below 2500, 543 is added so the
            // picker lists Thai-era years, for example 2024 becomes 2567. A year already at or
            // above 2500 is used as it is.
            int year = DateTime.Now.Year;
            if (year < 2500) year += 543;

            // Index 0 is the "choose a year" placeholder and is treated as no year selected.
            // Indexes 1 to 3 are the current year and the two years before it.
            Con1.Items.Add("เลือกปี");
			Con1.Items.Add(year.ToString());
			Con1.Items.Add((year - 1).ToString());
			Con1.Items.Add((year - 2).ToString());
			Con1.SelectedIndex = 0;

			// Con2 and Con3 start on their placeholder too. With all three pickers at 0, a search
			// asks for the last year up to today.
			Con2.SelectedIndex = 0;
			Con3.SelectedIndex = 0;

			// Tapping anywhere on a filter row focuses its picker, which opens it.
			GdR1.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(delegate () { Con1.Focus(); })
			});
			GdR2.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(delegate () { Con2.Focus(); })
			});
			GdR3.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(delegate () { Con3.Focus(); })
			});
			BtnSearchClaim.GestureRecognizers.Add(new TapGestureRecognizer() {
				Command = new Command(delegate () {
					// Reopens the FlagCall gate before searching, so a search still runs after
					// OnDisappearing has cleared the flag.
					FlagCall = true;
					Con_SelectedIndexChanged();
				})
			});
			
			// On iOS only, each picker grid gets a second star-width column, and an arrow image is
			// placed in column 1 beside the picker.
			if (Device.RuntimePlatform == Device.iOS) {
				GDCon1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1,GridUnitType.Star)});
				GDCon2.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				GDCon3.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				
				Image ArrowIos = new Image() { Source = "arrow",HeightRequest=30,WidthRequest=30 };
				Image ArrowIos2 = new Image() { Source = "arrow", HeightRequest = 30, WidthRequest = 30 };
				Image ArrowIos3 = new Image() { Source = "arrow", HeightRequest = 30, WidthRequest = 30 };
				GDCon1.Children.Add(ArrowIos, 1, 0);
				GDCon2.Children.Add(ArrowIos2, 1, 0);
				GDCon3.Children.Add(ArrowIos3, 1, 0);
			}
		}

		/// <summary>
		/// Turns the three pickers into SDate/EDate and then calls RefreshData. The SelectedIndex
		/// of Con2 and Con3 is used directly as a month number, so index 1 is January and index 12
		/// is December. The eight branches cover every combination of set and unset pickers, so a
		/// range is always produced unless the months are in the wrong order.
		/// </summary>
		async void Con_SelectedIndexChanged()
		{
			// Nothing chosen: the range runs from one year ago through today.
			if (Con1.SelectedIndex == 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex == 0)
			{
				//ย้อนหลังหนึ่งปี
				SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DateTime.Now.AddYears(-1));
				EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DateTime.Now);
			}
			else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex == 0)
			{
				// The picker holds a Thai-era year, so 543 is taken off to get back to Gregorian
				// before building the DateTime. For example, 2567 gives the range 2024-01-01 to
				// 2024-12-31.
				int Yy = int.Parse(Con1.SelectedItem.ToString());
				if (Yy > 2500) Yy -= 543;

				DateTime DS = new DateTime(Yy, 1, 1);
				DateTime DE = new DateTime(Yy, 12, 31);
				SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
				EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
			}
			else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex == 0)
			{
				int Yy = int.Parse(Con1.SelectedItem.ToString());
				if (Yy > 2500) Yy -= 543;

				// Year and one month: the whole of that month. DaysInMonth gives the last day, so
				// February 2024 ends on the 29th.
				DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
				DateTime DE = new DateTime(Yy, Con2.SelectedIndex, DateTime.DaysInMonth(Yy, Con2.SelectedIndex));
				SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
				EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
			}
			else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex != 0)
			{
				int Yy = int.Parse(Con1.SelectedItem.ToString());
				if (Yy > 2500) Yy -= 543;
				// Year and a month span: for example, months 3 and 5 of 2024 give 2024-03-01 to
				// 2024-05-31. The start month may equal the end month.
				if (Con2.SelectedIndex <= Con3.SelectedIndex)
				{
					DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
					DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
					SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
					EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
				}
				else
				{
					// A start month after the end month shows an alert and returns without
					// refreshing, so SDate/EDate keep their previous values.
					await DisplayAlert("แจ้งเตือน", "กรุณาเลือกเดือน เริ่มต้นให้มากกว่า เดือนสิ้นสุด", "OK");
					return;
				}
			}
			else if (Con1.SelectedIndex == 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex == 0)
			{
				// With no year chosen, the current DateTime year is used as it is, with no 543
				// adjustment.
				int Yy = DateTime.Now.Year;

				DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
				DateTime DE = new DateTime(Yy, Con2.SelectedIndex, DateTime.DaysInMonth(Yy, Con2.SelectedIndex));
				SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
				EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
			}
			else if (Con1.SelectedIndex == 0 && Con2.SelectedIndex != 0 && Con3.SelectedIndex != 0)
			{
				int Yy = DateTime.Now.Year;
				if (Con2.SelectedIndex <= Con3.SelectedIndex)
				{
					DateTime DS = new DateTime(Yy, Con2.SelectedIndex, 1);
					DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
					SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
					EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
				}
				else
				{
					await DisplayAlert("แจ้งเตือน", "กรุณาเลือกเดือน เริ่มต้นให้มากกว่า เดือนสิ้นสุด", "OK");
					return;
				}
			}
			else if (Con1.SelectedIndex != 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex != 0)
			{
				// Year with only the second month picker set: that single month is used as the
				// range.
				int Yy = int.Parse(Con1.SelectedItem.ToString());
				if (Yy > 2500) Yy -= 543;

				DateTime DS = new DateTime(Yy, Con3.SelectedIndex, 1);
				DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
				SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
				EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
			}
			else if(Con1.SelectedIndex == 0 && Con2.SelectedIndex == 0 && Con3.SelectedIndex != 0)
			{
				int Yy = DateTime.Now.Year;

				DateTime DS = new DateTime(Yy, Con3.SelectedIndex, 1);
				DateTime DE = new DateTime(Yy, Con3.SelectedIndex, DateTime.DaysInMonth(Yy, Con3.SelectedIndex));
				SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DS);
				EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DE);
			}
			// Passes the fields as arguments. Inside RefreshData the parameters hide the fields of
			// the same name.
			RefreshData(SDate, EDate);
		}

		/// <summary>
		/// Fetches the claims for the given range and redraws the table. It is fire-and-forget
		/// (async void), so callers continue before it finishes. If the call fails, the exception
		/// message is shown in an alert. HideLoading runs in the finally block even when the
		/// FlagCall gate skips the request.
		/// </summary>
		async void RefreshData(string SDate,string Edate)
		{
			try
			{
				// When FlagCall is false, nothing is requested and the table stays as it was.
				if (FlagCall)
				{
					FlagCall = false;

					await ShowLoading();

					string NameId = "";
					try
					{
						// A numeric user id is zero-padded to 12 digits, so "12345" becomes
						// "000000012345". If the id does not parse as an int, it is sent
						// unchanged.
						NameId = int.Parse(PublicClass.UserId.MyProperty).ToString("D12");
					}
					catch
					{
						NameId = PublicClass.UserId.MyProperty;
					}
					// Anonymous object posted as the request body. Both dates pass through
					// EncryptQueryString before being sent.
					var values = new
					{
						userId = NameId,
						startDate = publicClassApi.EncryptQueryString(SDate),
						endDate = publicClassApi.EncryptQueryString(Edate),
					};

					var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsCompensatedHistory/", values);

					JObject jsonDoc = JObject.Parse(jsonDocs);

					if (jsonDoc != null)
					{
						// The status token is compared through its string form, so a JSON boolean
						// true matches "True". With any other status the table is not touched.
						if (jsonDoc["status"].ToString() == "True")
						{
							// An empty output string draws the table with only its "no data" row.
							if (jsonDoc["output"].ToString() != ""){
								// The output value is turned back into text and parsed again, then
								// indexed as an array of claim objects.
								var resource = JToken.Parse(jsonDoc["output"].ToString());
								if (resource != null)
								{
									var _list = new List<HistoryClaimModel>();
									// An empty nameCode or clmDocNo becomes "-" and an empty
									// amount becomes "0". claimDate is cast to a nullable DateTime
									// before formatting.
									for (int i = 0; i < resource.Count(); i++)
									{
										_list.Add(new HistoryClaimModel()
										{
											nameCode = resource[i]["nameCode"].ToString() != "" ? resource[i]["nameCode"].ToString() : "-",
											clmDocNo = resource[i]["clmDocNo"].ToString() != "" ? resource[i]["clmDocNo"].ToString() : "-",
											claimDate = PublicClassConvert.ConvertDateNumThaiYear( (DateTime?)resource[i]["claimDate"]),
											recieptAmounts = resource[i]["recieptAmounts"].ToString() != "" ? resource[i]["recieptAmounts"].ToString() : "0"
										});
									}
									CreateTableDesign(_list);
								}
							}else{
								CreateTableDesign(new List<HistoryClaimModel>());
							}
						}
					}
					// Reopens the gate only on this normal path. The catch block does not reset
					// it.
					FlagCall = true;
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
			}
			finally {
				await HideLoading();
			}
		}

		/// <summary>
		/// Clears GridClaim and rebuilds it. RowIndex always holds the last row used. On phones
		/// there are two header rows, a separator at row 2, and then one content row plus a 1-unit
		/// separator per claim, so two claims fill rows 3 to 6. Separators and the header
		/// background span all four columns.
		/// </summary>
		void CreateTableDesign(List<HistoryClaimModel> list)
		{
			if (GridClaim.Children != null) GridClaim.Children.Clear();
			if (GridClaim.RowDefinitions != null) GridClaim.RowDefinitions.Clear();
			int RowIndex = -1;

			// Tablets get a single header row with three titles, including the receipt amount, and
			// a separator at row 1.
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
				BoxView Bv1 = new BoxView { BackgroundColor = Color.WhiteSmoke };
				GridClaim.Children.Add(Bv1, 0, 0); Grid.SetColumnSpan(Bv1, 4);

				GridClaim.Children.Add(new Label
				{
					Text = "เลขที่เรียกร้อง",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(50, 10, 50, 10),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 0, 0);

				GridClaim.Children.Add(new Label
				{
					Text = "วันที่เกิดเหตุ",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(50, 10, 50, 10),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 1, 0);

				GridClaim.Children.Add(new Label
				{
					Text = "เงินตามใบเสร็จ",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(50, 10, 50, 10),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 2, 0);

				BoxView Bv2 = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
				GridClaim.Children.Add(Bv2, 0, 1); Grid.SetColumnSpan(Bv2, 4);
				RowIndex = 1;
			}
			else
			{
				// Phones split each title over two star-height rows and have no amount title. The
				// header background spans both rows.
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
				BoxView Bv1 = new BoxView { BackgroundColor = Color.WhiteSmoke };
				GridClaim.Children.Add(Bv1, 0, 0); Grid.SetColumnSpan(Bv1, 4); Grid.SetRowSpan(Bv1, 2);

				GridClaim.Children.Add(new Label
				{
					Text = "เลขที่",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(10, 10, 10, 0),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 0, 0);
				GridClaim.Children.Add(new Label
				{
					Text = "วันที่",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(10, 10, 10, 0),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 1, 0);

				GridClaim.Children.Add(new Label
				{
					Text = "เรียกร้อง",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(10, -4, 10, 10),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 0, 1);
				GridClaim.Children.Add(new Label
				{
					Text = "เกิดเหตุ",
					TextColor = Color.Black,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(10, -4, 10, 10),
					Style = (Style)Application.Current.Resources["labelStyle"]
				}, 1, 1);				

				BoxView Bv2 = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
				GridClaim.Children.Add(Bv2, 0, 2); Grid.SetColumnSpan(Bv2, 4);
				RowIndex = 2;
			}



			// Each claim adds a content row (number, date, detail button and, on tablets, the
			// amount) followed by a 1-unit separator row.
			if (list.Count > 0)
			{
				foreach (var item in list)
				{
					RowIndex++;
					GridClaim.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) });
					
					Label label2 = new Label { Text = item.clmDocNo };
					label2.Style = (Style)Application.Current.Resources["labelStyle"];
					label2.TextColor = Color.FromHex("#0057a8");
					label2.HorizontalTextAlignment = TextAlignment.Start;
					label2.VerticalTextAlignment = TextAlignment.Center;
					label2.Margin = new Thickness(15, 0, 15, 0);
					GridClaim.Children.Add(label2, 0, RowIndex);

					Label label1 = new Label { Text = item.claimDate };
					label1.Style = (Style)Application.Current.Resources["labelStyle"];
					label1.TextColor = Color.FromHex("#666666");
					label1.HorizontalTextAlignment = TextAlignment.Start;
					label1.VerticalTextAlignment = TextAlignment.Center;
					label1.Margin = new Thickness(10, 0);
					GridClaim.Children.Add(label1, 1, RowIndex);

					// On tablets the two text cells get wider margins than the phone values set
					// above, and the amount is added in column 2.
					if (Device.Idiom == TargetIdiom.Tablet)
					{
						label2.Margin = new Thickness(50, 10, 10, 10);
						label1.Margin = new Thickness(50, 10, 10, 10);
						GridClaim.Children.Add(new Label
						{
							Text = PublicClassConvert.StringToMoneyMinDotTwo(item.recieptAmounts),
							TextColor = Color.FromHex("#666666"),
							VerticalTextAlignment = TextAlignment.Center,
							HorizontalTextAlignment = TextAlignment.Center,
							Margin = new Thickness(50, 10, 50, 10),
							Style = (Style)Application.Current.Resources["labelStyle"]
						}, 2, RowIndex);
					}

					// Rounded, outlined "detail" button placed in column 3.
					GridRadius gridRadius = new GridRadius()
					{
						BorderColor = Color.FromHex("#0057a8"),
						BorderWidth = 1
					};
					gridRadius.BackgroundColor = Color.Transparent;
					gridRadius.RoundedCornerRadius = 5;
					gridRadius.HorizontalOptions = LayoutOptions.Center;
					gridRadius.Margin = new Thickness(0, 10);

					gridRadius.Children.Add(new StackLayout {
						BackgroundColor = Color.FromHex("#0057a8"),
						HorizontalOptions = LayoutOptions.Start,
						Children = {
							new Label{
								Text="รายละเอียด",
								HorizontalOptions = LayoutOptions.Start,
								TextColor = Color.White,
								Margin = new Thickness(10, 3),
								Style = (Style)Application.Current.Resources["labelStyle"]
							}
						}
					});

					GridClaim.Children.Add(gridRadius, 3, RowIndex);
					// Each foreach iteration captures its own item, so every button opens the
					// detail page for its own clmDocNo.
					gridRadius.GestureRecognizers.Add(new TapGestureRecognizer() {
						Command=new Command(async () => {
							// The static FlagClick stops a double tap from pushing the detail page
							// twice. It is set back only after PushAsync completes.
							if (FlagClick) {
								FlagClick = false;
								await Navigation.PushAsync(new CompensationClaimDetail1(item.clmDocNo), false);
								FlagClick = true;
							}
						}	)
					});

					RowIndex++;
					GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
					BoxView Bv = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
					GridClaim.Children.Add(Bv, 0, RowIndex); Grid.SetColumnSpan(Bv, 4);
				}

			}
			else
			{
				// With no claims, a single "no data" row spans all four columns and is followed by
				// a separator.
				RowIndex++;
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				Label label2 = new Label { Text = "ไม่พบข้อมูล" };
				label2.Style = (Style)Application.Current.Resources["labelStyle"];
				label2.TextColor = Color.FromHex("#0057a8");
				label2.HorizontalTextAlignment = TextAlignment.Center;
				label2.VerticalTextAlignment = TextAlignment.Center;
				label2.Margin = new Thickness(15);
				GridClaim.Children.Add(label2, 0, RowIndex); Grid.SetColumnSpan(label2, 4);

				RowIndex++;
				GridClaim.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
				BoxView Bv = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
				GridClaim.Children.Add(Bv, 0, RowIndex); Grid.SetColumnSpan(Bv, 4);
			}
		}

		/// <summary>
		/// Applies tablet-only sizes, margins and 30-point picker fonts. Phones keep the values
		/// from the XAML.
		/// </summary>
		void Responsive()
		{
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				RowTitle.Height = 65;
				LbTitle.Margin = new Thickness(0, 25, 0, 15);
				GdR1.Padding = new Thickness(10, 0, 0, 0);
				GdR2.Padding = new Thickness(10, 0, 0, 0);
				GdR3.Padding = new Thickness(10, 0, 0, 0);
				StkFilter.Spacing = 15;
				GridEnd.HorizontalOptions = LayoutOptions.Center;
                LbEnd.HorizontalOptions = LayoutOptions.Center;
                Con1.FontSize = (float)30;
				Con2.FontSize = (float)30;
				Con3.FontSize = (float)30;
				GDCon1.Padding = new Thickness(10, 0);
				GDCon2.Padding = new Thickness(10, 0);
				GDCon3.Padding = new Thickness(10, 0);
				LbTo.Margin = new Thickness(0);
			}
		}

		/// <summary>
		/// Static, so it is shared by every instance of this page and by both the back label and
		/// the detail buttons.
		/// </summary>
		static bool FlagClick = true;

		/// <summary>
		/// Pops back to the previous page without animation, and logs the analytics event only
		/// after the pop completes.
		/// </summary>
		async void LabelPayMent_Clicked()
		{
			if (FlagClick)
			{
				FlagClick = false;
				await Navigation.PopAsync(false);
                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-compensation-เคลมล่าสุด", "cliam_compensation_history"));
                FlagClick = true;
			}
		}

		/// <summary>
		/// With no connection, only the internet popup is shown and nothing is requested. Otherwise
		/// it reloads the stored range, or the last year when IsNotNull says a stored date is
		/// missing. Because OnDisappearing clears FlagCall, this reload does nothing when the page
		/// reappears, until a search reopens the gate.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			if (!publicClassApi.CheckConnect())
			{
				await Navigation.PushPopupAsync(new PopUpInternetPage());
			}
			else
			{
				if (SDate.IsNotNull() && EDate.IsNotNull())
				{
					RefreshData(SDate, EDate);
				}
				else
				{
					SDate = PublicClassConvert.ConvertToCrisDatetimeStart(DateTime.Now.AddYears(-1));
					EDate = PublicClassConvert.ConvertToCrisDatetimeEnd(DateTime.Now);
					RefreshData(SDate, EDate);
				}
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Closes the gate so RefreshData skips its request from now on, until the search
			// button sets FlagCall again.
			FlagCall = false;
		}
	}
}
