/*
 * Builds a page that shows either a generated list of recommendation entries or the page's
 * existing Product_List inside the SelectedItem container. The constructor loads the XAML,
 * switches text and layout to right-to-left when the language needs it, both at once and on later
 * localization changes, and marks menu entry 1 as selected. CreateRecommendationListUI reads the
 * IsRecommanded flag, the finalList collection and the FlagClick guard. It uses named XAML
 * elements, so it must run after InitializeComponent.
 */
using Acr.UserDialogs;
using CustomerApp.Views.AlertView;
using CustomerApp.Helpers;
using CustomerApp.Helpers.Fingerprint;
using CustomerApp.Helpers.HttpPost;
using CustomerApp.Helpers.SpecilizeDialogs;
using CustomerApp.Helpers.SQLite;
using CustomerApp.Model;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Rg.Plugins.Popup.Services;
using CustomerApp.Views.DetailPopup;
using MultiSelectBoxView;
using System.Runtime.CompilerServices;
using CustomerApp.Services.HttpServiceCalls.Misc;
using CustomerApp.Services.HttpServiceCalls.Universalsearch;
using CustomerApp.Services.HttpServiceCalls.UserAccounts;
using PanCardView.EventArgs;
using ILanguageService = CustomerApp.Helpers.ILanguageManager;
using CustomerApp.Services.TranslateService;
using CustomerApp.Services.Others;
using CustomerApp.Services.HttpClientHandlers;
using Newtonsoft.Json.Linq;
using CustomerApp.Services.Common;

using CustomerApp.Services.Converters;
using Plugin.Connectivity;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalPriceSearch : ContentPage
    {
        
        public MedicalPriceSearch()
        {
            InitializeComponent();
            // Applies right-to-left layout once at construction. The handler below reapplies it on
            // later language changes and does nothing when the new language is left-to-right.
            if (LocalizationResourceManager.Current.IsRtl)
            {
                SetRtl();
            }
            LocalizationResourceManager.Current.PropertyChanged += delegate { if (LocalizationResourceManager.Current.IsRtl) SetRtl(); };
            // FindByName returns object, so this cast throws InvalidCastException if the element
            // named TabMenuModel is not a MainMenuModel.
            MainMenuModel TabMenuModel = (MainMenuModel)this.FindByName("TabMenuModel");
            TabMenuModel.SetMenuSelection(1);
        }

        /// <summary>
        /// Right-aligns the four labels, flips the product list and swaps in pen.png as the edit
        /// icon.
        /// </summary>
        private void SetRtl()
        {
            lb5.HorizontalTextAlignment = TextAlignment.End;
            lb6.HorizontalTextAlignment = TextAlignment.End;
            Product_List.FlowDirection = FlowDirection.RightToLeft;
            lb1.HorizontalTextAlignment = TextAlignment.End;
            lb2.HorizontalTextAlignment = TextAlignment.End;
            editprice.Source = "pen.png";
        }

        public async void CreateRecommendationListUI()
        {
            // This outer container is appended to SelectedItem at the end. Earlier children are
            // not removed, so each call adds its content again.
            var stackLayout = new StackLayout();
            stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            lblContinue.Text = LanguageModel.Continue;
            if (IsRecommanded == true)
            {
                // Builds one vertical block per entry. For example, three entries in finalList
                // give three blocks of three labels each, stacked in list order.
                foreach (var item in finalList)
                {
                    var stackLayoutItem = new StackLayout();
                    stackLayoutItem.HorizontalOptions = LayoutOptions.FillAndExpand;
                    stackLayoutItem.Orientation = StackOrientation.Vertical;
                    // The labels bind by property name to this item, so ref_id, date_pos_add_list
                    // and formatted_price_list must exist on the entry type or those labels stay
                    // empty.
                    stackLayoutItem.BindingContext = item;

                    stackLayoutItem.Spacing = 0;

                    Label lbl_Reference = new Label()
                    {
                        FontFamily = "metropolis_medium",
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = Color.FromHex("#2a2e43"),
                        BackgroundColor = Color.FromHex("#ffffff"),
                        FontSize = 20
                    };
                    lbl_Reference.SetBinding(Label.TextProperty, new Binding("ref_id"));
                    stackLayoutItem.Children.Add(lbl_Reference);

                    Label lbl_Date = new Label()
                    {
                        FontFamily = "metropolis_medium",
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = Color.FromHex("#2a2e43"),
                        BackgroundColor = Color.FromHex("#ffffff"),
                        FontSize = 16
                    };
                    lbl_Date.SetBinding(Label.TextProperty, new Binding("date_pos_add_list"));
                    stackLayoutItem.Children.Add(lbl_Date);

                    Label lbl_Category = new Label()
                    {
                        FontFamily = "metropolis_medium",
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = Color.FromHex("#2a2e43"),
                        BackgroundColor = Color.FromHex("#ffffff"),
                        FontSize = 16
                    };
                    lbl_Category.SetBinding(Label.TextProperty, new Binding("formatted_price_list"));
                    stackLayoutItem.Children.Add(lbl_Category);

                    var tapGesture = new TapGestureRecognizer();
                    tapGesture.Command = new Command(async () =>
                    {
                        // FlagClick gates the tap: a tap is ignored while the flag is false. The
                        // flag is cleared while the link is opened and set again right after.
                        if (FlagClick)
                        {
                            FlagClick = false;
                            // item.URL must be a valid absolute URI; a null or malformed value
                            // makes the Uri constructor throw.
                            Device.OpenUri(new Uri(item.URL));
                            FlagClick = true;
                        }
                    });
                    stackLayoutItem.GestureRecognizers.Add(tapGesture);

                    stackLayout.Children.Add(stackLayoutItem);
                }
                // In recommendation mode the product list is hidden and only the generated blocks
                // are shown.
                Product_List.IsVisible = false;
            }
            else
            {
                lblContinue.IsVisible = true;
                Product_List.IsVisible = true;
                // Otherwise the Product_List from the XAML is placed in the new container and
                // shown together with the Continue label.
                stackLayout.Children.Add(Product_List);
            }

            SelectedItem.Children.Add(stackLayout);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Hides the navigation bar each time the page appears, including when returning to it
            // from another page.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private async void GoToBackPage(object sender, EventArgs e)
        {
            // Removes this page from the navigation stack, returning to the previous page.
            await Navigation.PopAsync();
        }
    }
}
