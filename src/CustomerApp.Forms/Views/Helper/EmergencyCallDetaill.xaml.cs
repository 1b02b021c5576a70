/*
 * Shows the emergency call entries for one group as a list that can be searched, and opens a Call
 * page when an entry is tapped. The constructor loads the group's entries once into lstData and
 * renders them. Each change of the search text re-renders MainGrid from either the full list or a
 * filtered copy. Every render clears the grid and rebuilds it in code. OnAppearing and
 * OnDisappearing run the open and close animations, and OnAppearing checks connectivity first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Plugin.Media;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmergencyCallDetaill : ContentPage
    {
        /// <summary>
        /// Full list for the group, loaded once in the constructor; search filters copies of it and
        /// never changes it.
        /// </summary>
        List<SubEmergencyCallModel> lstData;
        public EmergencyCallDetaill(int GrpId)
        {

            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "EmergencyCallDetaill", this, true, false, false);
            TabMenuModel.Title = EmergencyCallDetailModel.GetGroupName(GrpId);
            // Clearing first makes the next assignment a real change even if TabMenuModel is
            // already the bound object, so the bindings are evaluated again.
            BindingContext = null;
            BindingContext = TabMenuModel;
            lstData = EmergencyCallDetailModel.GetEmergencyCall(GrpId);
            DisplayData(lstData);
            TextSearch.TextChanged += TextSearch_TextChanged;
            if (Device.RuntimePlatform == "Android")
            {
                gridSearch.Padding = new Thickness(0, 10);

            }
            else
            {
                gridSearch.Padding = new Thickness(0, 10);
            }

        }

        private void RefreshData()
        {

        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Animates whatever page is currently on top of the navigation stack.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            // When there is no connection, an internet popup is pushed instead of refreshing.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
            else
            {
                RefreshData();
            }

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Guard so indexing Count - 1 never runs on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
        void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing happens when lstData is null or empty.
            if (lstData != null)
            {
                if (lstData.Count > 0)
                {
                    // Empty text restores the full list.
                    if (TextSearch.Text == "")
                    {
                        DisplayData(lstData);
                    }
                    else
                    {


                        // string.Contains is ordinal, so matching is case-sensitive.
                        List<SubEmergencyCallModel> lst = lstData.Where(x => (x.EmergencyCallName.Contains(TextSearch.Text)))
                                            .ToList();

                        DisplayData(lst);

                    }
                }
            }

        }

        /// <summary>
        /// Rebuilds MainGrid with two rows per entry: an auto-height content row and a one-unit
        /// grey separator.
        /// </summary>
        void DisplayData(List<SubEmergencyCallModel> lstEm)
        {
            int i = -1;
            MainGrid.Children.Clear();
            MainGrid.RowDefinitions.Clear();
            foreach (SubEmergencyCallModel item in lstEm)
            {
                // i advances twice per item, so item n lands in row 2n and its separator in row
                // 2n+1. For example, the third item uses rows 4 and 5.
                i++;
                MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                MainGrid.Children.Add(GetGridDesign(item), 0, i);
                i++;
                BoxView boxView = new BoxView { BackgroundColor = Color.FromHex("#cccccc") };
                MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });
                MainGrid.Children.Add(boxView, 0, i);
            }
        }


        /// <summary>
        /// Builds one entry row: the name in a star-width column and a call icon in a fixed 60-wide
        /// column.
        /// </summary>
        Grid GetGridDesign(SubEmergencyCallModel item)
        {
            Grid grid = new Grid { Padding = new Thickness(20, 10, 10, 10) };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60) });

            grid.Children.Add(new Label() { Text = item.EmergencyCallName, TextColor = Color.Gray, Style = (Style)Application.Current.Resources["labelHeaderStyle"] }, 0, 0);

            Image imgcon = new Image { Source = ImageSource.FromFile("call.png"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, HeightRequest = 14, Margin = new Thickness(0, 5, 0, 0) };
            grid.Children.Add(imgcon, 1, 0);
            // On tablets this also adjusts the page-level gridSearch and gridSearchRd, repeating
            // that for every entry rendered.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                grid.Padding = new Thickness(60, 10, 60, 10);
                gridSearch.Padding = new Thickness(0, 10);
                imgcon.HeightRequest = 18;
                gridSearchRd.Margin = new Thickness(90, 0, 90, 0);
            }
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The lambda captures this row's item, so each tap opens the matching entry.
            tapGestureRecognizer.Tapped += (sender, arg) => GotoCall_Tapped(item);
            grid.GestureRecognizers.Add(tapGestureRecognizer);
            return grid;
        }


        private async void GotoCall_Tapped(SubEmergencyCallModel item)
        {
            // FlagClick blocks repeated taps until PushAsync has finished, so one tap pushes only
            // one Call page.
            if (FlagClick)
            {
                FlagClick = false;
                await Navigation.PushAsync(new Call(item), false);
                FlagClick = true;
            }
        }

        bool FlagClick = true;

    }
}
