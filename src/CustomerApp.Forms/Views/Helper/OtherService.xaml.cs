/*
 * Shows a page of menu tiles, each of which opens an external web page when tapped. The
 * constructor builds the layout from XAML, sets up the shared main menu through MainControl, and
 * then calls SetResponsive. SetResponsive lays out a background strip and places one MenuBox
 * control per entry that CreateMenuList returns. Each time the page appears, it plays an opening
 * animation and checks connectivity, and shows an internet popup when offline. Every tap handler
 * is guarded by the same FlagClick field.
 */
using CustomerApp.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.PublicClass;
using CustomerApp.Controls;
using CustomerApp.Controller;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherService : ContentPage
	{
        #region Private

        /// <summary>
        /// Shared by all six tap handlers. Each handler clears it before calling Device.OpenUri and
        /// sets it back in the same call, so a tap is ignored only while another handler is
        /// running.
        /// </summary>
        private bool FlagClick = true;
        #endregion

        #region constructor
        public OtherService()
		{
			InitializeComponent ();
            // On iOS this keeps the page content inside the safe area, clear of the notch and
            // status bar.
            On<iOS>().SetUseSafeArea(true);
            #region MainMenu

            #region MainMenu
            // The page passes its own name, its navigation and itself, and the returned model
            // replaces TabMenuModel.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "OtherService", this, true, false, false);
            #endregion
            #region Grid Navigation
            // Must run after InitializeComponent, because SetResponsive works on GridMainMenu,
            // which the XAML creates.
            SetResponsive();
            #endregion

            #endregion
        }


        #endregion
        #region Component
        /// <summary>
        /// Builds the six tiles in display order. Each tile gets its own TapGestureRecognizer wired
        /// to one handler, and all tiles share one text colour. Index is left unset here;
        /// SetResponsive assigns it.
        /// </summary>
        private List<MenuBoxModel> CreateMenuList()
        {
            List<MenuBoxModel> source = new List<MenuBoxModel>();

            #region customer service system
            var tapGestureRecognizer1 = new TapGestureRecognizer();
            tapGestureRecognizer1.Tapped += CustomerServiceSystem_Tapped;
            source.Add(new MenuBoxModel()
            {
                Text = "ระบบบริการลูกค้า",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("VectorSmartN.png"),
                BoxClick = tapGestureRecognizer1
            });
            #endregion

            #region group life insurance
            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += GroupLifeInsurance_Tapped;
            source.Add(new MenuBoxModel()
            {
                Text = "ประกันชีวิตกลุ่ม",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("gmc.png"),
                BoxClick = tapGestureRecognizer2
            });
            #endregion

            #region smart fund
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += SmartFund_Tapped;
            source.Add(new MenuBoxModel()
            {
                Text = "Smart Fund",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("smartfundicon.png"),
                BoxClick = tapGestureRecognizer
            });
            #endregion

            #region DownloadVariousForms
            var tapGestureRecognizer3 = new TapGestureRecognizer();
            tapGestureRecognizer3.Tapped += DownloadVariousForms_Tapped;
            source.Add(new MenuBoxModel()
            {
                Text = "ดาวน์โหลด\nแบบฟอร์มต่างๆ",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("DownloadForm.png"),
                BoxClick = tapGestureRecognizer3
            });
            #endregion

            #region UnitLinkForms
            var tapGestureRecognizer4 = new TapGestureRecognizer();
            tapGestureRecognizer4.Tapped += UnitLinkForms_Tapped;
            source.Add(new MenuBoxModel()
            {
                Text = "ดาวน์โหลดแบบฟอร์ม\nเฉพาะแบบประกันยูนิตลิงค์",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("DownloadForm.png"),
                BoxClick = tapGestureRecognizer4
            });
            #endregion

            #region Facarbook
            var tapGestureRecognizer5 = new TapGestureRecognizer();
            tapGestureRecognizer5.Tapped += Facrbook_Tapped;
            source.Add(new MenuBoxModel()
            {
                Text = "เฟสบุ๊ค",
                TextColor = Color.FromHex("#0057a8"),
                Icon = ImageSource.FromFile("Facebook.png"),
                BoxClick = tapGestureRecognizer5
            });
            #endregion

            return source;
        }

        /// <summary>
        /// Rebuilds the grid from scratch, so calling it again does not duplicate tiles. The
        /// MenuBox children are added without a row or column; the only position information each
        /// one carries is its Index.
        /// </summary>
        private void SetResponsive()
        {
            if (GridMainMenu.Children != null)
                GridMainMenu.Children.Clear();

            var lst = CreateMenuList();
            // The background strip sits at column 0, row 4, spans three columns, and keeps its
            // first measured height through Bx_SizeChanged.
            BoxView bx = new BoxView()
            {
                BackgroundColor = Color.FromHex("#f9f9f9")
            };
            bx.SizeChanged += Bx_SizeChanged;
            GridMainMenu.Children.Add(bx, 0, 4);
            Grid.SetColumnSpan(bx, 3);

            // Tablets get one extra star-sized column, and the strip's span grows from 3 to 4 so
            // it still covers the full width.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                GridMainMenu.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                Grid.SetColumnSpan(bx, 4);
            }
            int i = 0;
            foreach (var item in lst)
            {
                // Index follows list order from 0; for example, the Smart Fund tile, which is
                // added third, gets Index 2.
                item.Index = i;
                GridMainMenu.Children.Add(new MenuBox() { ItemsSource = item });
                i++;
            }
        }
        #endregion
        #region Private Method
        /// <summary>
        /// Only the background BoxView subscribes to this handler, so the cast is on that strip.
        /// Copying the measured Height into HeightRequest makes the current height the requested
        /// one.
        /// </summary>
        private void Bx_SizeChanged(object sender, EventArgs e)
        {
            var bx = (sender as BoxView);
            bx.HeightRequest = bx.Height;
        }

        private void RefreshData()
        {
            
        }
        #endregion
        #region Override Method
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The animation receives the top entry of the navigation stack, the last element,
            // together with this page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            // When there is no connection, the internet popup is pushed and RefreshData is
            // skipped.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                RefreshData();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The count check keeps the top-of-stack lookup from running on an empty stack when
            // the page leaves.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }
        #endregion
        #region Tapped
        /// <summary>
        /// Hands the link to the device through Device.OpenUri. The flag is cleared and restored
        /// around that call, as in every other handler here.
        /// </summary>
        private async void CustomerServiceSystem_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://service.insurer.example/sites/customer/"));
                FlagClick = true;
            }
        }
        private async void GroupLifeInsurance_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                // Only the exact platform string "Android" selects the first link; every other
                // platform, iOS included, opens the second.
                if(Device.RuntimePlatform== "Android")
                {
                    Device.OpenUri(new Uri("https://goo.gl/9yd6jf"));
                }
                else
                {
                    Device.OpenUri(new Uri("https://goo.gl/wRSpRc"));
                }
                FlagClick = true;
            }
        }

        private async void SmartFund_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://cal.insurer.example/LineBc/landingsmartfund"));
                FlagClick = true;
            }
        }

        private async void DownloadVariousForms_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://www.insurer.example/th/PersonalCustomers/Download"));
                FlagClick = true;
            }
        }

        private async void UnitLinkForms_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://www.insurer.example/th/PersonalCustomers?id=58"));
                FlagClick = true;
            }
        }

        private async void Facrbook_Tapped(object sender, EventArgs e)
        {
            if (FlagClick)
            {
                FlagClick = false;
                Device.OpenUri(new Uri("https://www.facebook.com/ExampleInsurerPage"));
                FlagClick = true;
            }
        }
        #endregion
    }
}
