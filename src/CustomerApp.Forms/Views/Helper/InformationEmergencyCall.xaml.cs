/*
 * Shows a fixed list of names in a list view and opens a detail page for the chosen row. When the
 * page appears, it plays an opening animation against the top page of the navigation stack and
 * checks connectivity, showing an internet popup instead of refreshing when the check fails. When
 * the page disappears, a closing animation runs. Only the constructor that takes an object
 * argument fills the list and hooks up the selection handler.
 */
using System;
using System.Collections.ObjectModel;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationEmergencyCall : ContentPage
    {
        /// <summary>
        /// Row model bound to the list view; each row carries only a display name.
        /// </summary>
        public class InformationEmergencyList
        {
            public string Name { get; internal set; }
        }

        /// <summary>
        /// Blocks re-entry into the selection handler while a detail page push is still being
        /// awaited.
        /// </summary>
        bool FlagClick = true;

        public ObservableCollection<InformationEmergencyList> lList { get; set; }

        public InformationEmergencyCall()
        {
            InitializeComponent();
        }

        void RefreshData()
        {
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The last entry of the navigation stack is the topmost page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);

            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            else
            {

                RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Guards the last-index lookup, which would be -1 on an empty stack.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }


        public InformationEmergencyCall(object data)
        {
            InitializeComponent();


            lList = new ObservableCollection<InformationEmergencyList>();
            String icon = "calls.png";
            lList.Add(new InformationEmergencyList { Name = "สอบถามข้อมูลอายัดบัตร ATM - บัตรเครดิต"});
            lList.Add(new InformationEmergencyList { Name = "ธนาคารออมสิน" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารพัฒนาวิสากิจขนาดกลางและขนดย่อยแห่งประเทศไทย" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารกรุงเทพ" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารกรุงไทย" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารกรุงศรีอยุธยา" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารทหารไทย" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารซิตี้แบงค์" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารสแตนดาร์ด ชาร์เตอร์ด (ไทย)" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารธนชาต" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารไทยธนาคาร" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารไทยพาญิชย์" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารอาคารสงเคาระห์" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารยูโอบี จำกัด (มหาชน)" });
            lList.Add(new InformationEmergencyList { Name = "ธนาคารนครหลวงไทย" });

            // The collection is observable, so rows added later would show in the view without
            // rebinding.
            this.lstView.ItemsSource = lList;
            this.lstView.ItemSelected += LstView_ItemSelected;
        }

        private async void LstView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                var selected = e.SelectedItem;
                // Clearing the selection lets the same row be chosen again, but it raises
                // ItemSelected once more with a null item. FlagClick is still false at that point,
                // so that second call does nothing.
                lstView.SelectedItem = null;
                await Navigation.PushAsync(new DetailEmergencyCall(selected), false);
                // Reset only after the push completes, so taps made during navigation are dropped.
                FlagClick = true;
            }
        }
    }
}
