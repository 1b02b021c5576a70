/*
 * Code-behind for the home page. The constructor sets up the menu model, rearranges the menu grid
 * on tablets, picks the banner image by login state and wires the bee image to login navigation.
 * OnAppearing shows a loading popup while it starts several loads at once, then hides the popup in
 * a finally block. OnDisappearing drops the privileges list and the carousel items. FlagClick is
 * shared by the tap handlers so that a second tap during a navigation is ignored. The carousel and
 * pager-dot builders both bind to "Pages" and "CurrentPage" on the binding context, so they stay
 * in step.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Extensions = CustomerApp.Utilitys.Extensions;
using CustomerApp.Views;
using CustomerApp.Views.HappyLifeClub;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Newtonsoft.Json;
using PanCardView;
using PanCardView.EventArgs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace CustomerApp
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage, CustomerApp.Controls.INavigationActionBarConfig
    {
        /// <summary>
        /// Reentrancy guard: set false before an awaited navigation and back to true after it, so
        /// taps that arrive during the push do nothing.
        /// </summary>
        bool FlagClick = true;
        bool permisStatus = true;
        List<HomeViewModel> ListData;
        Image imageAss = new Image();
        BannerModel viewModel;
        List<ConsentServiceResponseModel> ddt = new List<ConsentServiceResponseModel>();
        public int AnimationStyle { get; set; }
        private IEventTracker eventTracker;

        public LandingPage()
        {
            InitializeComponent();
            // Resolved once here and used in OnAppearing to report the "homepage" screen name.
            eventTracker = DependencyService.Get<IEventTracker>();

            AnimationStyle = -1;
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // The menu model is replaced by MainControl's result, which receives this page and the
            // "LandingPage" key.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "LandingPage", this);

            SetResponsive();
            CreateFunc();
            // Runs after InitializeComponent because it changes named XAML elements, which would
            // be null before that call.
            Responsive();

            // The login check happens only when the page is built, so the banner image does not
            // change if login state changes while the page stays alive.
            ImageBanner.Source = Utility.CheckCustomerLogin() ? ImageSource.FromFile("banner_after_login") : ImageSource.FromFile("banner_before_login");

            imageBee.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        FunctionLogin function = new FunctionLogin();
                        await function.ShowNavigationLoginAsync(Navigation, "CustomerProfile");
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// async void override: exceptions from the awaited calls must be caught here, because
        /// nothing can observe them after the method returns.
        /// </summary>
        protected override async void OnAppearing()
        {
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            base.OnAppearing();
            try
            {
                eventTracker.SetScreenName("homepage");
                if (Utility.CheckInternetConnection())
                {
                    await Extensions.PopupExtension.ShowLoading();

                    // These tasks start at once and run in parallel. Terms, tutorial, notification
                    // and popup-event tasks are never awaited, so the loading popup can close
                    // before they finish.
                    var taskTermCondition = TermsApiAsync();
                    var taskTutorial = GetTutorialAsync();
                    var taskCustomerTier = ShowCustomerTier();
                    var taskBanner = RefreshDataBanner();
                    if (Utility.CheckCustomerLogin())
                    {
                        var taskNotification = GetNotification.AsyncNotification();
                        var taskPopupEvent = ShowPopupEventInfo();
                    }
                    // Only tier and banner loading keep the loading popup up. A failure in either
                    // goes to the catch block and is shown as an alert with the exception message.
                    await Task.WhenAll(taskCustomerTier, taskBanner);
                }
                else
                {
                    await Extensions.PopupExtension.PushPopup(new PopUpInternetPage());
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                // Runs on success, failure and the offline branch alike, so HideLoading is also
                // called when ShowLoading never ran.
                await Extensions.PopupExtension.HideLoading();
                timer.Stop();
                TimeSpan timeTaken = timer.Elapsed;
            }


        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the privilege tiles and the carousel source releases their views each time
            // the page is left; the banner layout stays hidden until it is set visible again.
            if (StackMainPrivileges.Children != null)
            {
                StackMainPrivileges.Children.Clear();
            }
            if (MyCarouselView.ItemsSource != null)
            {
                MyCarouselView.ItemsSource = null;
                LayoutBanner.IsVisible = false;
            }
        }

        /// <summary>
        /// Changes layout only on tablets; phones keep the XAML layout unchanged.
        /// </summary>
        void Responsive()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ImageBanner.IsVisible = false;

                // Existing columns are cleared first so that the grid ends with exactly four equal
                // star columns, not extra ones.
                if (GridMainMenuBox.ColumnDefinitions != null)
                    GridMainMenuBox.ColumnDefinitions.Clear();
                GridMainMenuBox.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GridMainMenuBox.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GridMainMenuBox.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                GridMainMenuBox.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                //Row 1
                Grid.SetRow(StackPersonalInformation, 0);
                Grid.SetRow(StackSearchHospital, 0);
                Grid.SetRow(StackProduct, 0);
                Grid.SetRow(StackPersonnal, 0);

                Grid.SetColumn(StackPersonalInformation, 0);
                Grid.SetColumn(StackSearchHospital, 1);
                Grid.SetColumn(StackProduct, 2);
                Grid.SetColumn(StackPersonnal, 3);

                //Row 2
                Grid.SetRow(StackElectronic, 1);
                Grid.SetRow(StackClaim, 1);
                Grid.SetRow(StackPayMent, 1);
                Grid.SetRow(StackBenefits, 1);

                Grid.SetColumn(StackElectronic, 0);
                Grid.SetColumn(StackClaim, 1);
                Grid.SetColumn(StackPayMent, 2);
                Grid.SetColumn(StackBenefits, 3);

                //Row 3
                Grid.SetRow(StackE_Loan, 2);
                Grid.SetRow(StackHealthCenter, 2);
                Grid.SetRow(StackEService, 2);
                Grid.SetRow(StackProfile, 2);

                Grid.SetColumn(StackE_Loan, 0);
                Grid.SetColumn(StackHealthCenter, 1);
                Grid.SetColumn(StackEService, 2);
                Grid.SetColumn(StackProfile, 3);

                // Tablet icons get a fixed 45-unit height so every tile in the grid has the same
                // icon size.
                ImagePersonalInformation.HeightRequest = 45;
                SearchHospitalImg.HeightRequest = 45;
                ProductImg.HeightRequest = 45;
                HappyLifeClubImg.HeightRequest = 45;

                fineImg.HeightRequest = 45;
                payImg.HeightRequest = 45;
                BenefitsIconImg.HeightRequest = 45;

                ElectronicIconImg.HeightRequest = 45;
                EServiceIconImg.HeightRequest = 45;
                ProfileIconImg.HeightRequest = 45;

                HealthCenterIconImg.HeightRequest = 45;
                E_LoanIconImg.HeightRequest = 45;

                //Padding วงเส้นกรอบ
                StackPersonalInformation.Padding = new Thickness(0, 0, 1, 1);
                StackSearchHospital.Padding = new Thickness(0, 0, 1, 1);
                StackProduct.Padding = new Thickness(0, 0, 1, 1);
                StackPersonnal.Padding = new Thickness(0, 0, 0, 1);

                StackElectronic.Padding = new Thickness(0, 0, 1, 1);
                StackClaim.Padding = new Thickness(0, 0, 1, 1);
                StackPayMent.Padding = new Thickness(0, 0, 1, 1);
                StackProfile.Padding = new Thickness(0, 0, 0, 1);

                StackE_Loan.Padding = new Thickness(0, 0, 1, 1);
                StackHealthCenter.Padding = new Thickness(0, 0, 1, 1);
                StackEService.Padding = new Thickness(0, 0, 1, 1);
                StackBenefits.Padding = new Thickness(0, 0, 0, 1);

                //Label Title
                lbBenefits_ipad.IsVisible = true;
                Benefits_Phone.IsVisible = false;

                lbPayment_ipad.IsVisible = true;
                lbPayment_Phone.IsVisible = false;

                lbInsurance_ipad.IsVisible = true;
                lbInsurance_Phone.IsVisible = false;
            }
        }
        /// <summary>
        /// Fixes the image at its measured height and gives two tiles one third of it. For example,
        /// a height of 300 makes both StackSearchHospital and StackClaim 100 high.
        /// </summary>
        private void Image_SizeChanged(object sender, EventArgs e)
        {
            var image = sender as Image;
            image.HeightRequest = image.Height;
            double size = (image.Height / 3);
            StackSearchHospital.HeightRequest = size;
            StackClaim.HeightRequest = size;
        }
        /// <summary>
        /// The width comes from a string property, and double.Parse throws if it is not numeric.
        /// Each slide is sized at width by width/2, a 2:1 box; for example, 400 gives 200 high.
        /// </summary>
        CarouselLayout CreatePagesCarousel()
        {
            double MaxWidth = double.Parse(WidthDevice.MyProperty);
            var carousel = new CarouselLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FlagClick = true,
                AutoSlide = true,
                DelayTime = 5000,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cachedImage = new CachedImage()
                    {
                        WidthRequest = MaxWidth,
                        HeightRequest = MaxWidth / 2,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Aspect = Aspect.AspectFill,
                    };
                    // Each item's image comes from its ImageUrl property, loaded through
                    // FFImageLoading's CachedImage.
                    cachedImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                    return new ContentView()
                    {
                        WidthRequest = MaxWidth
                        ,
                        Content = new StackLayout()
                        {
                            Children =
                                                    {
                                                        cachedImage
                                                    }
                        }
                    };
                })
            };
            // The items bind to "Pages", and the selection binds TwoWay to "CurrentPage", so both
            // auto-slide and swipes write the current page back to the binding context.
            carousel.SetBinding(CarouselLayout.ItemsSourceProperty, "Pages");
            carousel.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);
            return carousel;
        }
        /// <summary>
        /// After an image loads, its height is reset to half the device width, and Aspect Fill
        /// stretches it to fill that box instead of cropping it. Any exception, such as a parse
        /// failure or a sender that is not a CachedImage, is swallowed.
        /// </summary>
        private void CachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                double MaxWidth = double.Parse(WidthDevice.MyProperty);
                var image = sender as CachedImage;
                image.HeightRequest = MaxWidth / 2;
                image.Aspect = Aspect.Fill;
            }
            catch { }
        }
        View CreatePagerIndicatorContainer()
        {
            var stackLayout = new StackLayout();
            // The bottom margin of 13 keeps the dots above the container's lower edge.
            stackLayout.Margin = new Thickness(0, 0, 0, 13);
            stackLayout.Children.Add(CreatePagerIndicators());
            return stackLayout;
        }
        View CreatePagerIndicators()
        {
            var indicatorView = new PagerIndicatorDots() { DotSize = 5, DotColor = Color.Black };
            // Binds to the same "Pages" and "CurrentPage" as the carousel, so the highlighted dot
            // follows the carousel's current slide.
            indicatorView.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Pages");
            indicatorView.SetBinding(PagerIndicatorDots.SelectedItemProperty, "CurrentPage");

            return indicatorView;
        }
        async void FrameSelect_Clicked(int id)
        {
            // Uses the shared FlagClick guard, so it is blocked while the bee-image login
            // navigation is running, and blocks that navigation in turn.
            if (FlagClick)
            {
                FlagClick = false;
                // The false argument pushes the privileges page without a transition animation.
                await Navigation.PushAsync(new PrivilegeV3(), false);
                FlagClick = true;
            }
        }
    }
}
