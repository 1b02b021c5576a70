/*
 * Shows a tutorial in a carousel with page indicators, the same way the detail page does, but with
 * a titleLb label instead of a page title. Leaving by the Skip button or the hardware back button
 * works the same way in both cases. It stores the tutorial's Version as an integer in
 * TutorialVersion.MyProperty, then replaces the application's root page with a LandingPage wrapped
 * in a CustomNavigationPage. As a result, this page no longer sits under the new root.
 */
using CustomerApp.Model;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using CustomerApp.Controller;
using CustomerApp.Utilitys;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.PublicClass;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using CustomerApp.Controls;

namespace CustomerApp.Views.Tutorials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialLaunchPage : ContentPage
    {
        TutorialModel data;

        public TutorialLaunchPage(TutorialModel _data)
        {

            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
            data = new TutorialModel();
            data = _data;

            // On phones titleLb keeps whatever text the XAML gives it. Tablets cut the text at 30
            // characters (29 plus "...") and desktops at 60 (59 plus "...").
            if (Device.Idiom == TargetIdiom.Tablet)
                titleLb.Text = data.Description.Length > 30 ? data.Description.Substring(0, 29) + "..." : data.Description;
            else if (Device.Idiom == TargetIdiom.Desktop)
                titleLb.Text = data.Description.Length > 60 ? data.Description.Substring(0, 59) + "..." : data.Description;

            // Sorting by Sequence lines carousel positions up with sequence order. First() throws
            // on an empty list.
            data.DataFile = data.DataFile.OrderBy(o => o.Sequence).ToList();
            data.DataFile.First().IsCurrent = true;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The ItemsSource properties are set to null and then reassigned, so both controls
            // rebind on each appearance.
            ItemList.ItemsSource = null;
            LvIndicators.ItemsSource = null;
            ItemList.ItemsSource = data.DataFile;
            LvIndicators.ItemsSource = data.DataFile;
        }
        private void ItemList_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            int index = e.CurrentPosition;

            // The position is used as an index into the sorted list. The IsCurrent flag then goes
            // to every page whose Sequence matches the page found.
            DataFileModel dataItemSlide = data.DataFile.ElementAt(index);

            if (data.DataFile != null)
            {
                if (data.DataFile.Count > 0)
                {
                    foreach (DataFileModel item in data.DataFile)
                    {
                        if (item.Sequence == dataItemSlide.Sequence)
                        {
                            item.IsCurrent = true;

                        }
                        else
                        {
                            item.IsCurrent = false;
                        }
                    }
                    // The rebind makes the indicators redraw with the new IsCurrent values.
                    LvIndicators.ItemsSource = null;
                    LvIndicators.ItemsSource = data.DataFile;
                }
            }

        }

        private async void Skip_Clicked(object sender, EventArgs e)
        {
            // int.Parse throws FormatException when Version is not an integer string. The version
            // is stored before the root page is swapped.
            TutorialVersion.MyProperty = int.Parse(data.Version);
            Application.Current.MainPage = new CustomNavigationPage(new LandingPage());
           
        }

        /// <summary>
        /// Returning true consumes the back press, so the default back navigation does not run. The
        /// root page replacement takes its place.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            TutorialVersion.MyProperty = int.Parse(data.Version);
            Application.Current.MainPage = new CustomNavigationPage(new LandingPage());
            return true;
        }
    }
}
