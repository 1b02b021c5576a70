/*
 * Shows a benefit's title and one word-wrapped label per detail string, built in the constructor;
 * each time the page appears it shows an internet popup when there is no connection, and otherwise
 * runs a login check before refreshing.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Model;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BenefitDetailSpacial : ContentPage
	{/// --------------------------------- Loadpage --------------------------------
		public BenefitDetailSpacial (object txtBenefitDetailSpacial)
		{
			InitializeComponent ();
			On<iOS>().SetUseSafeArea(true);

			TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "BenefitDetail", this, true, false, false);
			// The argument must be a BenefitPopupModel; any other type yields null here and the
			// next line throws.
			BenefitPopupModel objdata = (txtBenefitDetailSpacial as BenefitPopupModel);

			txtHeader.Text = objdata.strTitle;
			// Clearing first leaves StkMain holding only the labels added below.
			if (StkMain.Children != null)
				StkMain.Children.Clear();

			// Labels follow the order of strDetail, so three details give three stacked labels.
			foreach (string detail in objdata.strDetail)
			{
				StkMain.Children.Add(new Label
				{
					Text = detail,
					Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeaderStyle"],
					TextColor = Color.Default,
					LineBreakMode = LineBreakMode.WordWrap
				});
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (!PublicClass.publicClassApi.CheckConnect())
			{
				await Navigation.PushPopupAsync(new PopUpInternetPage());
			}else
			{
				var function = new PublicClass.FunctionLogin();
				// RefreshData runs only when ShowNavigationLogin returns true.
				if (function.ShowNavigationLogin(Navigation))
					RefreshData();
			}
		}

		private void RefreshData()
		{
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}
	}
}
