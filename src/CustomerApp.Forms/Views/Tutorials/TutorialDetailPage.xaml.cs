/*
 * Shows one tutorial's pages in the ItemList carousel, with the LvIndicators list bound to the
 * same DataFile list as page indicators. The constructor sorts the pages by Sequence and flags the
 * first one as current. OnAppearing binds both controls. Each carousel position change moves the
 * IsCurrent flag to the page shown and rebinds the indicators so they redraw.
 */
using CustomerApp.Model;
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
    public partial class TutorialDetailPage : ContentPage
    {
        TutorialModel data;

        public TutorialDetailPage(TutorialModel _data)
        {

            InitializeComponent();

            this.Title = _data.Name;
            // Phones keep Name as the title. On tablets, a Description over 30 characters becomes
            // its first 29 plus "...", so a 40-character description shows as 32 characters. On
            // desktop the limits are 60 and 59.
            if (Device.Idiom == TargetIdiom.Tablet)
                this.Title = _data.Description.Length > 30 ? _data.Description.Substring(0, 29) + "..." : _data.Description;
            else if (Device.Idiom == TargetIdiom.Desktop)
                this.Title = _data.Description.Length > 60 ? _data.Description.Substring(0, 59) + "..." : _data.Description;
            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "TutorialDetailPage", this, true);
            data = new TutorialModel();
            data = _data;

            // Sorting makes carousel positions follow Sequence order, which
            // ItemList_PositionChanged relies on when it indexes the list. First() throws if
            // DataFile is empty.
            data.DataFile = data.DataFile.OrderBy(o => o.Sequence).ToList();
            data.DataFile.First().IsCurrent = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing ItemsSource before assigning the same list makes both controls bind to it
            // again each time the page appears.
            ItemList.ItemsSource = null;
            LvIndicators.ItemsSource = null;
            ItemList.ItemsSource = data.DataFile;
            LvIndicators.ItemsSource = data.DataFile;

        }
        private void ItemList_PositionChanged(object sender, PositionChangedEventArgs e)
        {


            int index = e.CurrentPosition;

            // The current position indexes the sorted list. Pages are then matched by Sequence, so
            // pages that share a Sequence are all flagged current.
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
                    // Null-then-reassign forces the indicator list to reload, so the changed
                    // IsCurrent values are shown.
                    LvIndicators.ItemsSource = null;
                    LvIndicators.ItemsSource = data.DataFile;
                }
            }


        }

    }
}
