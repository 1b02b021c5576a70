/*
 * Shows the signed-in customer's club card. On appearing it checks connectivity and sign-in state,
 * then fetches the member number, name and barcode from the service and fills the labels, barcode
 * view and tier card image. ShowNavigationLogin routes the user to a login popup, a PIN popup or a
 * replacement page instead of loading. Once the PIN popup closes, ShowNavigationLogin_FLAG repeats
 * the same checks without navigating and reloads if they pass. When no member number comes back,
 * the user can go back or place a call, and FlagCall records that choice for the end of
 * RefreshData.
 */
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.HappyLifeClub
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrivilegeCardTier : ContentPage
	{
		public PrivilegeCardTier(bool Flag_RedeemPrivilegeCard = false)
		{
			InitializeComponent();

			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

			// The helper's result is assigned back to TabMenuModel, so the page keeps whatever
			// model it returns.
			TabMenuModel = CustomerApp.Controller.MainControl.SetTierMainMenuPage(this.TabMenuModel, this.Navigation, "PrivilegeCardTier", this, true, true, true, true, true);
			RedeemPrivilegeCard = Flag_RedeemPrivilegeCard;

			// Tablets get a larger card and fonts: Android tablets use 24, iOS tablets use 26, and
			// phones keep the XAML sizes.
			if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
			{
				ImageTierCard.WidthRequest = 500;
				ImageTierCard.HeightRequest = 300;
				LbFullName.FontSize = 24;
				LbId.FontSize = 24;
			}
			if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
			{
				ImageTierCard.WidthRequest = 500;
				ImageTierCard.HeightRequest = 300;
				LbFullName.FontSize = 26;
				LbId.FontSize = 26;
			}
		}
		bool FlagCall = false;
		/// <summary>
		/// Starts true, so on platforms other than Android the call goes ahead without a permission
		/// check.
		/// </summary>
		bool permisStatus = true;
		readonly bool RedeemPrivilegeCard = false;
		string _data;
		string _Tier;
		Color colorCustomerTierWelcome = (Color)Application.Current.Resources["CustomerTierWelcome"];
		/// <summary>
		/// The data fetch is skipped when offline or when the sign-in checks redirect elsewhere.
		/// RefreshData is async void and not awaited, so its errors are handled inside it, not by
		/// this catch.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				if (!CustomerApp.PublicClass.publicClassApi.CheckConnect())
				{
					await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
					return;
				}
				if (ShowNavigationLogin(Navigation))
				{
					// Awaited first, so the customer tier data is fetched before RefreshData
					// starts.
					await CustomerApp.Utilitys.Utility.GetDataCustomerTier(true);
					RefreshData();
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
			}
		}

        private async void RefreshData()
		{
			await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();
			try
			{
				var data = new { CustomerLineId = CustomerApp.PublicClass.UserId.MyProperty };
				string strJson = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(CustomerApp.PublicClass.publicClassApi.UrlApiHappyService, "lornevia/GetBarcodeDetail/", data);
				JObject joMain = JObject.Parse(strJson);
				if (joMain != null)
				{
					// A JSON boolean true turns into the string "True" through ToString, so this
					// matches both a boolean and that exact string.
					if (joMain["status"].ToString() == "True")
					{
						// Reparsing the string form of output accepts it whether the service sends
						// an object or a JSON-encoded string. A missing key makes the indexers
						// below return null, and ToString then throws into the catch.
						var joResult = JToken.Parse(joMain["output"].ToString());
						if (joResult != null)
						{
							if (joResult["MEMBER_NO"].ToString() != "")
							{
								LbId.Text = joResult["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิก : " + joResult["MEMBER_NO"].ToString() : "-";
								string barcode = joResult["BARCODE"].ToString();
								await CreateBarCode(barcode);
								LbFullName.Text = joResult["CUSTOMER_NAME"].ToString() != "" ? joResult["CUSTOMER_NAME"].ToString() : "-";
								LbMemName.Text = joResult["CUSTOMER_NAME"].ToString() != "" ? joResult["CUSTOMER_NAME"].ToString() : "-";
								LbMemID.Text = joResult["MEMBER_NO"].ToString() != "" ? "รหัสสมาชิกคลับ " + joResult["MEMBER_NO"].ToString() : "-";

								if (CustomerApp.Utilitys.Utility.CustomerIsTierWelcome())
								{
									LbMemName.TextColor = colorCustomerTierWelcome;
									LbMemID.TextColor = colorCustomerTierWelcome;
								}

								if (Device.Idiom == TargetIdiom.Tablet)
								{
									LbMemName.Margin = new Thickness(40, 0, 0, 0);
									LbMemID.Margin = new Thickness(40, 0, 0, 0);
								}
								else
								{
									LbMemName.Margin = new Thickness(25, 0, 0, 0);
									LbMemID.Margin = new Thickness(25, 0, 0, 0);
								}

								ImageTierCard.Source = CustomerApp.Utilitys.Utility.ImageCustomerTier_TierCard();

								barcode = null;
							}
							else
							{
								LbId.Text = "-";
								// DisplayAlert returns true for the accept button (the third
								// argument) and false for the fourth. So true pops this page, and
								// false starts the call path.
								var mess = await DisplayAlert("แจ้งเตือน", "สมัครสมาชิก Happy Life Club ผ่าน Call Center", "ย้อนกลับ", "สมัครสมาชิก");
								if (mess)
								{
									await Navigation.PopAsync(false);
								}
								else
								{
									FlagCall = true;
									string trimPhoneNumber = PhonewordTranslator.ToNumber("02-555-0100");
									if (!String.IsNullOrWhiteSpace(trimPhoneNumber))
									{
										if (Device.RuntimePlatform == "Android")
										{
											// Android only: the result replaces the default true
											// and can block the call.
											permisStatus = await CustomerApp.PublicClass.CheckAllowPermissions.CheckStatus(Permission.Phone);
										}
										if (permisStatus)
										{
											var call = DependencyService.Get<IDialer>();
											// DependencyService returns null when no IDialer is
											// registered, and the call is then skipped quietly.
											if (call != null) call.makeCall(trimPhoneNumber);
										}
									}
									trimPhoneNumber = null;
								}
							}
						}
						joResult = null;
					}
				}
				strJson = null;
				joMain = null;
				// The loading popup is hidden on both the success path and the catch path, so it
				// is never left open after a handled error.
				await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
			}
			catch (Exception ex)
			{
				await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
				await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
			}
			// When the member label is still empty, the page loads again unless a call was just
			// started. In that case the flag is cleared, so the next empty result will reload.
			if (LbId.Text == "")
			{
				if (FlagCall == false)
				{
					LbId.Text = "";
					RefreshData();
				}
				else
				{
					FlagCall = false;
				}
			}
		}

		private async System.Threading.Tasks.Task CreateBarCode(string privilegeCode)
		{
			try
			{
				int barcode_width = 600, barcode_height = 200;
				if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
				{
					barcode_width = 300; barcode_height = 100;
				}
				// By precedence this reads as (Android and phone, unsupported or TV) or any watch.
				// For example, an Android tablet keeps 600x200, while an Android phone gets
				// 300x100.
				if (Device.RuntimePlatform == "Android" && (Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.TV)
					|| Device.Idiom == TargetIdiom.Watch)
				{
					barcode_width = 300; barcode_height = 100;
				}
				ZingBr.BarcodeOptions = new ZXing.Common.EncodingOptions
				{
					Width = barcode_width,
					Height = barcode_height
				};
				ZingBr.BarcodeValue = privilegeCode.Trim();
				ZingBr.WidthRequest = barcode_width;
				ZingBr.HeightRequest = barcode_height;
			}
			catch (Exception)
			{
				// Any failure, including a null code reaching Trim, is replaced by this
				// fixed-message exception, which RefreshData's catch shows.
				throw new Exception("ไม่สามารถสร้าง QRCode/Barcode ได้!");
			}
		}

		private string EncodeToCode128(string text, char CodeABC)
		{
			char wymuszenieZmianyKoduNaABC = (char)206,//Î
				 startKodB = CodeABC == 'A' ? (char)203 : CodeABC == 'C' ? (char)205 : (char)204;//Ì
			char checkSum = checkSum128(text, startKodB - 100);

			return startKodB + text + checkSum + wymuszenieZmianyKoduNaABC;
		}
		/// <summary>
		/// Weighted sum: start value plus position (from 1) times (char code - 32), taken mod 103
		/// and shifted by 32. For "AB" with start 104: 104 + 1*33 + 2*34 = 205, 205 % 103 = 102, so
		/// the result is char 134. The byte cast keeps only the low eight bits of each char.
		/// </summary>
		private static char checkSum128(string data, int startcode)
		{
			int suma = startcode;

			for (int i = 0; i < data.Length; i++)
			{
				suma = suma + ((i + 1) * ((byte)data[i] - 32));
			}
			return (char)((suma % 103) + 32);
		}

		public bool ShowNavigationLogin(INavigation Navigation)
		{
			// Resets ExFlag to "0" on every call, whichever branch follows.
			CustomerApp.PublicClass.ExFlag.MyProperty = "0";
			if (CustomerApp.PublicClass.UserType.MyProperty == "" || CustomerApp.PublicClass.UserType.MyProperty == "C")
			{
				if (CustomerApp.PublicClass.UserId.MyProperty == "")
				{
					GotoLogin(Navigation, "");
					return false;
				}
				else
				{
					if (CustomerApp.Utilitys.Utility.CheckRequestPasscodeVerify())
					{
						GotoLoginPin(Navigation, "");
						return false;
					}
					else
					{
						// Only the passing path stamps the login time, as UTC ticks.
						CustomerApp.PublicClass.UserLoginTime.MyProperty = System.DateTime.UtcNow.Ticks.ToString();
						return true;
					}
				}
			}
			else
			{
				GotoUserIsP(Navigation);
				return false;
			}
		}

		private async void GotoLogin(INavigation Navigation, string NamePage)
		{
			if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
			CustomerApp.Views.LogIn.PopupLoginPage Nav = new CustomerApp.Views.LogIn.PopupLoginPage(0, NamePage);
			await Navigation.PushPopupAsync(Nav, true);
		}

		private async void GotoLoginPin(INavigation Navigation, string NamePage)
		{
			if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
			CustomerApp.Views.LogIn.PopupLoginPin Nav = new CustomerApp.Views.LogIn.PopupLoginPin(0, NamePage);
			// When the PIN popup closes, the checks run again without navigation, and the data
			// loads only if they now pass.
			Nav.Disappearing += Nav_Disappearing;
			await Navigation.PushPopupAsync(Nav, true);
		}

		private void Nav_Disappearing(object sender, EventArgs e)
		{
			if (ShowNavigationLogin_FLAG())
			{
				RefreshData();
			}
		}

		public bool ShowNavigationLogin_FLAG()
		{
			CustomerApp.PublicClass.ExFlag.MyProperty = "0";
			if (CustomerApp.PublicClass.UserType.MyProperty == "" || CustomerApp.PublicClass.UserType.MyProperty == "C")
			{
				if (CustomerApp.PublicClass.UserId.MyProperty == "")
				{
					return false;
				}
				else
				{
					if (CustomerApp.Utilitys.Utility.CheckRequestPasscodeVerify())
					{
						return false;
					}
					else
					{
						CustomerApp.PublicClass.UserLoginTime.MyProperty = System.DateTime.UtcNow.Ticks.ToString();
						return true;
					}
				}
			}
			else
			{
				return false;
			}
		}

		private async void GotoUserIsP(INavigation Navigation)
		{
			if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) CloseAllPopUp(Navigation);
			CustomerApp.Views.LogIn.UserIsP Nav = new CustomerApp.Views.LogIn.UserIsP();
			// Inserting the new page under the current top and then popping the top replaces this
			// page without animation. With an empty stack nothing is shown.
			if (Navigation.NavigationStack.Count > 0)
			{
				var PageBeforeNav = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
				Navigation.InsertPageBefore(Nav, PageBeforeNav);
				await Navigation.PopAsync(false);
			}

		}

		public static async void CloseAllPopUp(INavigation Navigation)
		{
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
		}
	}
}
