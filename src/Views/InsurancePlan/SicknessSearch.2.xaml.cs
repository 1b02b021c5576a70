/*
 * Lists a product's recommendations, giving each item the product's first or second logo by its
 * type, and opens an item's link when tapped. The list is filled on the main thread after a
 * background member-data call; a null list shows a toast and closes the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Collections.Generic;
using CustomerApp.Model;
using CustomerApp.Helpers;
using Xamarin.Essentials;
using Acr.UserDialogs;
using CustomerApp.Services;
using CustomerApp.Views.Common;

namespace CustomerApp.Views.InsurancePlan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SicknessSearch : ContentPage
	{
		public SicknessSearch ()
		{
			InitializeComponent ();
		}

		public SicknessSearch (ProductModel data, List<ProductRecommendationModel> value)
		{
			InitializeComponent ();
			Device.SetFlags(new string[] { "Expander_Experimental" });
			BindingContext = data;
			TabMenuModel = new MainMenuModel();
			TabMenuModel.MenuTapCommand = new Command(OnTabMenuTapped);
			FlagClick = true;
			Task.Run(async () =>
			{
				var memberinfo = await DataAccessService.GetMemberData();

				// UI and navigation changes must run on the main thread, so work after the
				// background await is sent back here.
				Device.BeginInvokeOnMainThread(async () =>
				{


					if (value != null)
					{
						foreach (var item in value)
						{
							// Type "L" gets Logo1URL; any other type, null included, gets
							// Logo2URL.
							if (item.ProductType == "L")
								item.ImageURL = data.Logo1URL;
							else
								item.ImageURL = data.Logo2URL;
						}

						stackMain.IsVisible = true;
						Product_List.ItemsSource = value;

					}
					else
					{
						UserDialogs.Instance.Toast("Unable to retrieve recommendation", TimeSpan.FromSeconds(Constants.DefaultTimeout));
						await Navigation.PopAsync();
					}
				});
			});
		}

		private async Task RecommendationClickAsync(object sender, EventArgs e)
		{
			// A tap opens the link only while FlagClick, first set in the constructor, is true.
			if (FlagClick)
			{
				FlagClick = false;
				var item = ((TappedEventArgs)e).Parameter as ProductRecommendationModel;
				Device.OpenUri(new Uri(item.URL));
				FlagClick = true;
			}
		}
	}
}
