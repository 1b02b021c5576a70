/*
 * Loads the signed-in customer's profile from a web service, shows it on the page, lets the user
 * edit the LINE ID and Facebook values, tick interest activities, and posts the changed record
 * back. RefreshData stores the whole response object in JObjectData and builds ListFavorite from
 * its ACTIVITY array. GETSAVEData later writes the label texts and checkbox flags back into that
 * same object, and BtnSave_Clicked sends it as Information. Saving therefore depends on a
 * successful load first; otherwise JObjectData is null and the resulting exception is shown as an
 * alert.
 */
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CustomerApp.Controls;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace CustomerApp.Views.CustomerProfile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Profile : ContentPage
	{
		/// <summary>
		/// The parsed "output" object from the last successful RefreshData. It is edited in place
		/// by GETSAVEData and serialized whole on save, so every field the server sent goes back
		/// unchanged unless edited here.
		/// </summary>
		JToken JObjectData;
		JToken INSURANCE;
		JToken CONTACT_ADDRESS;

		/// <summary>
		/// Shape of the update request; the body actually posted is assembled as text in
		/// BtnSave_Clicked.
		/// </summary>
		public class PARAM_UpdateUser
		{
			public string AuthenServiceApi { get; set; }
			public string nameID { get; set; }

			public object Information { get; set; }
		}
		public class InformationClass
		{
			public InformationClass()
			{
			}
		}
		/// <summary>
		/// Mirrors the INFORMATION fields as strings, plus lookup lists for occupation and job.
		/// </summary>
		public class LstInformation
		{
			public string APPID { get; set; }
			public string CS_ID { get; set; }
			public string MEMBER_NO { get; set; }
			public string NAME_ID { get; set; }
			public string PRENAME { get; set; }
			public string NAME { get; set; }
			public string SURNAME { get; set; }
			public string PRENAME_EN { get; set; }
			public string NAME_EN { get; set; }
			public string SURNAME_EN { get; set; }
			public string IDCARD_NO { get; set; }
			public string PASSPORT { get; set; }
			public string BIRTH_DT { get; set; }
			public string NATIONALITY { get; set; }
			public string SEX { get; set; }
			public string AGE { get; set; }
			public string FAMILY_QUANTITY { get; set; }
			public string MILITARY_STATUS { get; set; }
			public string ALLOW_CONTACT { get; set; }
			public string MAIN_MOBILE { get; set; }
			public string MOBILE { get; set; }
			public string MAIN_EMAIL { get; set; }
			public string EMAIL { get; set; }
			public string FACEBOOK { get; set; }
			public string LINEID { get; set; }
			public string EDUCATION { get; set; }
			public string SALARY { get; set; }
			public string OCCUPATION_TXT { get; set; }
			public string JOB_TXT { get; set; }

			public List<LOOKUPModel> OCCUPATION { get; set; }

			public List<LOOKUPModel> JOB { get; set; }
		}
		/// <summary>
		/// A code, description and flag triple; in ACTIVITY data a FLAG of "Y" means selected.
		/// </summary>
		public class LOOKUPModel
		{
			public string LOOKUP_CODE { get; set; }
			public string DESCRIPTION { get; set; }
			public string FLAG { get; set; }
		}
		public class CONTACT_ADDRESSModel
		{
			public string ADDRESS_ID { get; set; }
			public string ADDRESS_TYPE { get; set; }
			public string ADDRESS_NUMBER { get; set; }
			public string ADDRESS_NAME { get; set; }
			public string MOOH { get; set; }
			public string SOI { get; set; }
			public string ROAD { get; set; }
			public string TAMBOL { get; set; }
			public string AMPHUR { get; set; }
			public string PROVINCE { get; set; }
			public string ZIP_CODE { get; set; }
		}


		public class INSURANCEModel
		{
			public string SEQ { get; set; }
			public string SERVEY_INSURANCE { get; set; }
		}


		/// <summary>
		/// Static, so these are shared by every Profile instance and reset by each constructor
		/// call.
		/// </summary>
		static Boolean flasShowBtn;
		static double PositionTSc;
		/// <summary>
		/// Built from ACTIVITY in RefreshData; each item is handed to a CustomCheckBox, and
		/// GETSAVEData reads FLAG back from these same objects by LOOKUP_CODE.
		/// </summary>
		List<ItemFavorite> ListFavorite;
		/// <summary>
		/// Counts only the rows CreateTableFavorite added, so a rebuild removes those and leaves
		/// any rows defined in XAML.
		/// </summary>
		int favoriteRowCount;


		public Profile()
		{
			InitializeComponent();

			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

			// The returned model replaces TabMenuModel.
			TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Profile", this);

			PositionTSc = 0;
			flasShowBtn = true;

			SetResponsive();

			// Shows the save button once the view is scrolled away from the top and hides it after
			// 10 seconds; the timer returns false so it fires once. While the button is visible,
			// further scrolling does not restart the timer.
			ScrollMoveGrid.Scrolled += (sender, e) =>
			{
				PositionTSc = e.ScrollY;
				if (!BtnSave.IsVisible && e.ScrollY > 0)
				{
					BtnSave.IsVisible = true;
					Device.StartTimer(TimeSpan.FromSeconds(10), () =>
					{
						BtnSave.IsVisible = false;
						return false;
					});
				}
			};



			// Toggles LINE ID between the read-only label and the entry. The "-" placeholder
			// becomes empty text when editing starts, and an empty entry puts "-" back when
			// editing ends.
			imageEditIcon3.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					if (LbLine.IsVisible)
					{
						EnLine.Text = LbLine.Text == "-" ? "" : LbLine.Text;
						LbLine.IsVisible = false;
						EnLine.IsVisible = true;
					}
					else
					{
						if (EnLine.Text == "")
							LbLine.Text = "-";

						LbLine.IsVisible = true;
						EnLine.IsVisible = false;
					}
				})
			});

			imageEditIcon4.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					if (LbFacebook.IsVisible)
					{
						EnFacebook.Text = LbFacebook.Text == "-" ? "" : LbFacebook.Text;
						LbFacebook.IsVisible = false;
						EnFacebook.IsVisible = true;
					}
					else
					{
						if (EnFacebook.Text == "")
							LbFacebook.Text = "-";

						LbFacebook.IsVisible = true;
						EnFacebook.IsVisible = false;
					}
				})
			});

			// These handlers copy every keystroke into the matching label, which is why
			// GETSAVEData reads labels rather than entries and why clearing an entry leaves the
			// label empty until the toggle restores "-".
			EnLine.TextChanged += EnLine_TextChanged;
			EnFacebook.TextChanged += EnFacebook_TextChanged;

			BtnSave.Clicked += BtnSave_Clicked;

		}


		private async void BtnSave_Clicked(object sender, EventArgs e)
		{
			try
			{


				// The loading popup is hidden in finally on every path, including exceptions.
				await PopupExtension.ShowLoading();

				// Must run before serialization so the edits are in JObjectData.
				GETSAVEData();

				PARAM_UpdateUser pdd = new PARAM_UpdateUser();
				pdd.nameID = PublicClass.UserId.MyProperty;

				var jDataString = JsonConvert.SerializeObject(JObjectData);
				// The body is concatenated as text: a placeholder AuthenServiceApi, the user's
				// nameID, and the serialized JObjectData as Information, all wrapped in single
				// quotes. For nameID "42" it reads '{ "AuthenServiceApi" : "emptry", "nameID" :
				// "42", "Information" : {...}}'.
				var aaa = @"'{
	                            ""AuthenServiceApi"" : ""emptry"",
                                ""nameID"" : """ + PublicClass.UserId.MyProperty + @""",
	                            ""Information"" : "+ jDataString + "}'";


				var jsonDocs = await PublicClass.publicClassApi.PostDataApiAsync3(PublicClass.publicClassApi.UrlApiHappyService,
																		 "lornevia/MaintainCI/",
																		 aaa);

				// The status is compared as the string "True", and output is re-parsed from its
				// string form. A RESULT of "true" shows the server MESSAGE, and any other value
				// shows a generic alert. When status is not "True", nothing is shown.
				var jsonDoc = Newtonsoft.Json.Linq.JObject.Parse(jsonDocs);
				if (jsonDoc != null)
				{
					if (jsonDoc["status"].ToString() == "True")
					{
						var output = Newtonsoft.Json.Linq.JToken.Parse(jsonDoc["output"].ToString());
						if (output["RESULT"].ToString() == "true")
						{
							await DisplayAlert("แจ้งเตือน", output["MESSAGE"].ToString(), "OK");
						}
						else
						{
							await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการบันทึก", "OK");
						}
					}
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
		/// Replaces the "-" placeholder with an empty string. For each ACTIVITY entry, the first
		/// ListFavorite item with the same LOOKUP_CODE sets FLAG to "Y" or "N". Entries without a
		/// match keep their original flag.
		/// </summary>
		private void GETSAVEData()
		{
			JObjectData["INFORMATION"]["FACEBOOK"] = LbFacebook.Text == "-" ? "" : LbFacebook.Text;
			JObjectData["INFORMATION"]["LINEID"] = LbLine.Text == "-" ? "" : LbLine.Text;


			for (int i = 0; i < JObjectData["ACTIVITY"].Count<JToken>(); i++)
			{
				var result = ListFavorite.Where(x => x.LOOKUP_CODE == JObjectData["ACTIVITY"][i]["LOOKUP_CODE"].ToString()).FirstOrDefault();
				if (result != null)
				{
					JObjectData["ACTIVITY"][i]["FLAG"] = result.FLAG == true ? "Y" : "N";
				}
			}


		}

		private void EnFacebook_TextChanged(object sender, TextChangedEventArgs e)
		{
			LbFacebook.Text = e.NewTextValue;
		}

		private void EnLine_TextChanged(object sender, TextChangedEventArgs e)
		{
			LbLine.Text = e.NewTextValue;
		}

		/// <summary>
		/// Runs on every appearance, so returning to the page reloads data. Offline, it shows a
		/// popup and skips loading; online, it loads only when ShowNavigationLogin returns true.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (!PublicClass.publicClassApi.CheckConnect())
			{
				await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
			}
			else
			{
				FunctionLogin function = new FunctionLogin();
				if (function.ShowNavigationLogin(base.Navigation))
					RefreshData();
			}

		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
		}

		/// <summary>
		/// async void, so OnAppearing does not wait for it; errors are handled here by alerts.
		/// </summary>
		private async void RefreshData()
		{
			try
			{
				await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();

				RequestCIModel cust_info = new RequestCIModel()
				{
					nameID = PublicClass.UserId.MyProperty
				};

				var    strRespon = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService,
																			 "lornevia/RequestCI/",
																			 cust_info);


				// Parse throws on non-JSON text, and the catch below turns that into the generic
				// connection alert.
				var jsonDoc = Newtonsoft.Json.Linq.JObject.Parse(strRespon);
				if (jsonDoc != null)
				{

					if (jsonDoc["status"].ToString() == "True")
					{ 
					var output = Newtonsoft.Json.Linq.JObject.Parse(jsonDoc["output"].ToString());

						// Assigned before the field reads, so a later failure still leaves the new
						// object in place for saving.
						JObjectData = output;

					var INFORMATION = output["INFORMATION"];
						INSURANCE = output["INSURANCE"];
						CONTACT_ADDRESS = output["CONTACT_ADDRESS"];

					// Empty values display as "-". The full name shows "-" when NAME is empty,
					// regardless of SURNAME. For sex, "F" gives one label and any other non-empty
					// value gives the other.
					Lbbirth.Text = INFORMATION["BIRTH_DT"].ToString() != "" ? INFORMATION["BIRTH_DT"].ToString() : "-";
					LabelFullName.Text = INFORMATION["NAME"].ToString() == "" ? "-" : INFORMATION["NAME"].ToString() + " "
										+ INFORMATION["SURNAME"].ToString();
					LbSex.Text = INFORMATION["SEX"].ToString() == "" ? "-" : INFORMATION["SEX"].ToString() == "F" ? "หญิง" : "ชาย";
					LbPhone.Text = INFORMATION["MOBILE"].ToString() == "" ? "-" : INFORMATION["MOBILE"].ToString();
					LbEmail.Text = INFORMATION["EMAIL"].ToString() == "" ? "-" : INFORMATION["EMAIL"].ToString();
					LbFacebook.Text = INFORMATION["FACEBOOK"].ToString() == "" ? "-" : INFORMATION["FACEBOOK"].ToString();

					ListFavorite = new List<ItemFavorite>();
					for (int i = 0; i < output["ACTIVITY"].Count<JToken>(); i++)
					{
						var itemData = new ItemFavorite();
						itemData.LOOKUP_CODE = output["ACTIVITY"][i]["LOOKUP_CODE"].ToString();
						itemData.DESCRIPTION = output["ACTIVITY"][i]["DESCRIPTION"].ToString();
						// Only "Y" counts as selected; any other value, including empty, is false.
						itemData.FLAG = output["ACTIVITY"][i]["FLAG"].ToString() == "Y" ? true : false;
						ListFavorite.Add(itemData);
					}
					// Reset before the second request so a failed LINE lookup shows "-" rather
					// than a stale value.
					LbLine.Text = "-";


					RequestCIModel cn_info = new RequestCIModel()
					{
						nameID = PublicClass.UserId.MyProperty
					};

					// Second call fetching the LINE ID for the same name ID. A non-"True" status
					// alerts with textError but still goes on to build the activity table.
					var strRespon2 = await PublicClass.publicClassApi.PostDataApiAsync2(PublicClass.publicClassApi.UrlApiHappyService,
																				 "lornevia/RequestCI/GetCustomerLineID",
																				 cust_info);


					var jsonDoc2 = Newtonsoft.Json.Linq.JObject.Parse(strRespon2);
					if (jsonDoc2 != null)
					{

						if (jsonDoc2["status"].ToString() == "True")
						{
							var output2 = JsonConvert.DeserializeObject<CustomerLineIDModel>(jsonDoc2["output"].ToString());
							LbLine.Text = !string.IsNullOrEmpty(output2.LINE_ID) ? output2.LINE_ID : "-";
							output2 = null;
						}
						else
						{
							await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc2["textError"].ToString(), "OK");
						}
					}


					CreateTableFavorite(ListFavorite);
					}
					else
					{
						await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");

					}

				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ Service", "OK");
			}
			finally
			{
				await PopupExtension.HideLoading();
			}




		}


		/// <summary>
		/// Sends an analytics event through the platform's IEventTracker implementation obtained
		/// from DependencyService.
		/// </summary>
		void Ga4_Event_Tapped(object sender, System.EventArgs e)
		{
			IEventTracker eventTracker;
			eventTracker = DependencyService.Get<IEventTracker>();

			eventTracker.SendEvent("my_info", Utility.SetFirebaseAnalyticParam("click-interest_activity-", "my_info"));
		}


		/// <summary>
		/// Removes the previous CustomCheckBox children and the rows added last time, then lays out
		/// items two per row starting at row 1. With 3 items: item 0 (intrem 0) adds row 1, column
		/// 0; item 1 goes to row 1, column 1; item 2 (intrem 2) adds row 2, column 0.
		/// </summary>
		private void CreateTableFavorite(List<ItemFavorite> list)
		{


			foreach (var child in GridFavorite.Children.OfType<CustomCheckBox>().ToList())
				GridFavorite.Children.Remove(child);
			while (favoriteRowCount > 0)
			{
				GridFavorite.RowDefinitions.RemoveAt(GridFavorite.RowDefinitions.Count - 1);
				favoriteRowCount--;
			}

			int intrem = 0;
			int loopnumber = 0;

			foreach (var item in list)
			{
				if (intrem == 0 || intrem % 2 == 0)
				{
					loopnumber = loopnumber + 1;
					GridFavorite.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
					favoriteRowCount++;
					GridFavorite.Children.Add(new CustomCheckBox { ItemValue = item }, 0, loopnumber);
				}
				else
				{
					GridFavorite.Children.Add(new CustomCheckBox { ItemValue = item }, 1, loopnumber);
				}
				intrem = intrem + 1;
			}


		}

		/// <summary>
		/// A gray label using the "labelStyle" resource, nudged up 5 units on phones.
		/// </summary>
		private Label CreateLabelFavorite(string Name)
		{
			var label = new Label
			{
				Text = Name,
				Margin = new Thickness(0, 0, 0, 0),
				Style = (Style)Application.Current.Resources["labelStyle"],
				TextColor = Color.FromRgb(159, 159, 159)
			};
			if (Device.Idiom == TargetIdiom.Phone)
			{
				label.Margin = new Thickness(0, -5, 0, 0);
			}
			return label;
		}

		/// <summary>
		/// A 20×20 cell showing the selected image when Flag is "Y" and the plain box otherwise.
		/// </summary>
		private Grid CreateImageCheckFavorite(string Flag)
		{
			var gridFav = new Grid();
			gridFav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
			gridFav.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			gridFav.Children.Add(
					  new Image
					  {
						  Source = Flag == "Y" ? ImageSource.FromFile("CheckBoxIconSelect.png") : ImageSource.FromFile("CheckBoxIcon.png"),
						  WidthRequest = 20,
						  HeightRequest = 20,
						  MinimumHeightRequest = 0
					  });

			return gridFav;
		}

		/// <summary>
		/// Tablets get larger buttons, icons and margins; phones keep the XAML sizes.
		/// </summary>
		private void SetResponsive()
		{
			double btnHeight = 16;
			double imgheight = 32;
			if (Device.Idiom == TargetIdiom.Phone)
			{
				var WidthDevice = Double.Parse(PublicClass.WidthDevice.MyProperty);

			}
			else if (Device.Idiom == TargetIdiom.Tablet)
			{
				BtnSave.HeightRequest = 90;

				imageProfile.Margin = new Thickness(0, 30, 0, 0);
				GridHeightTT.Margin = new Thickness(40, 20, 40, 15);
				imageEditIcon3.HeightRequest = imageEditIcon4.HeightRequest = 30;
				imageBrithday.HeightRequest = 55;
				imageSexicon.HeightRequest = 55;
				imagePhoneicon.HeightRequest = 55;
				imageEmail.HeightRequest = 55;
				imageLineicon.HeightRequest = 55;
				imageFaceicon.HeightRequest = 55;
				columnImage.Width = 45;
				Lbtitle.Margin = new Thickness(0, 25, 0, 0);
				BoxviewTitle.Margin = new Thickness(0, -10, 0, 15);
			}
		}
	}
}
