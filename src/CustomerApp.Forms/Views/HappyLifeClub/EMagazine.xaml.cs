/*
 * Shows a magazine as swipeable page images with a download link for its PDF and a share action.
 * Each time the page appears it checks the connection, then fills the book area only if it is
 * still empty. It fetches one JSON record from the magazine endpoint, turns its Images array into
 * pages and wires the title, PDF link and share link into the header. A carousel and a pager tab
 * strip both bind two-way to the same Pages and CurrentPage, so swiping and tapping a tab stay in
 * step. Each loaded image gets a height scaled from its own aspect ratio to the device width.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Plugin.Share;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.HappyLifeClub
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EMagazine : ContentPage
	{
        List<HomeViewModel> ListData;
	    private View _tabs;
        /// <summary>
        /// Holds Pages and CurrentPage. It becomes the binding context of bookRelative, so the
        /// carousel and the tabs both read from it.
        /// </summary>
        EmagazineModel viewModel;
        IDownloader downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// Cleared while the share sheet is awaited, so taps in the meantime are ignored.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Stays false while one image's height is being computed, so other success events wait and
        /// retry.
        /// </summary>
        private bool FlagSize = true;

        public EMagazine ()
		{
			InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // The returned model is kept because RefreshData later attaches the share command to
            // it and makes it the page's binding context.
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "EMagazine", this, true, false, true); //Set Main Menu
        }
        private void Downloader_OnFileDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            if (e.ProgressPercentage != 100)
            {
                LoadProgerss.IsVisible = true;
                // Progress takes a fraction from 0 to 1, so 45 percent becomes 0.45.
                double value = double.Parse(e.ProgressPercentage.ToString()) / 100;
                LoadProgerss.Progress = value;
            }
            else
            {
                LoadProgerss.IsVisible = false;
            }
        }
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {

                LoadProgerss.IsVisible = false;
                this.DisplayAlert("แจ้งเตือน", "บันทึกไฟล์สำเร็จ", "Close");
            } 
            else
            {
                this.DisplayAlert("แจ้งเตือน", "กำลังบันทึกไฟล์อยู่", "Close");
            }
        }
        private async void Dowload_Click(string Url,string fileName)
        {
            // Opens the PDF URL in a WebShowPDF page.
            await this.Navigation.PushAsync(new WebShowPDF(Url, ""));
        }

        private async void Share_Clicked(string text, string title, string url)
        {
            if (FlagClick)
            {
                FlagClick = false;
                await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Text = "",
                    Title = title,
                    Url = url
                });
                // Reset only after Share returns, which lets the next tap through.
                FlagClick = true;
            }
        }
        private async void RefreshData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The book area is filled once. Later appearances find children already present
                // and only show and hide the loading popup.
                if (bookRelative.Children != null)
                    if (bookRelative.Children.Count == 0)
                    {
                        var jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/magazine");
                        var rowCount = -1;
                        viewModel = new EmagazineModel();
                        // The carousel is built before any data exists. Its bindings resolve once
                        // viewModel becomes bookRelative's context at the end.
                        CarouselLayout pagesCarousel = CreatePagesCarousel();
                        List<HomeViewModel> lstData = new List<HomeViewModel>();
                        if (jsonData != null)
                        {
                            int Count = 1;
                            // Each entry of Images becomes one page in array order, so three URLs
                            // give three carousel pages.
                            for (int i = 0; i < jsonData["Images"].Count; i++)
                            {
                                var UrlImg = publicClassApi.JsonValueToString(jsonData["Images"][i].ToString());
                                lstData.Add(new HomeViewModel() { ImageUrl = UrlImg });
                            }
                            var title = publicClassApi.JsonValueToString(jsonData["Title"].ToString());
                            var url = publicClassApi.JsonValueToString(jsonData["PDFFileUrl"].ToString());
                            var Shareurl = publicClassApi.JsonValueToString(jsonData["ShareURL"].ToString());
                            TestCh.Text = title;
                            TabMenuModel.tapSnowBallCommand = new Command(() => Share_Clicked("", title, Shareurl));
                            // Clearing first makes the reassignment a real change even when
                            // TabMenuModel is already the context, so bindings pick up the new
                            // share command.
                            ClearValue(BindingContextProperty);
                            BindingContext = TabMenuModel;
                            var tgr = new TapGestureRecognizer();
                            // Tapping the download image opens the fetched PDF URL.
                            tgr.Tapped += (s, e) => Dowload_Click(url, "");
                            Imagedownload.GestureRecognizers.Add(tgr);
                        }
                        viewModel.Pages = lstData;
                        // First() throws when there are no pages, for example when jsonData is
                        // null or Images is empty. The catch below shows that error in an alert.
                        viewModel.CurrentPage = viewModel.Pages.First();

                        _tabs = CreateTabs();
                        bookRelative.Children.Add(pagesCarousel);
                        bookRelative.Children.Add(_tabs);

                        // Set last, after both children are added, so they inherit the context
                        // with pages already filled in.
                        bookRelative.BindingContext = viewModel;
                    }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                // Runs on success and on error, so the loading popup is always dismissed.
                await PopupExtension.HideLoading();
            }
    }


    protected override async void OnAppearing()
        {
            base.OnAppearing();

            // When offline it shows the connection popup and skips loading. The next appearance
            // tries again.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
                return;
            }
            // Not awaited, so OnAppearing returns before the data arrives.
            RefreshData();
      }
        protected override async void OnDisappearing() //เมื่อจากหน้านี้
        {
            base.OnDisappearing();
        }

        private CarouselLayout CreatePagesCarousel()
        {
            // Creates a carousel that displays its pages from left to right

            double MaxWidth = double.Parse(PublicClass.WidthDevice.MyProperty);

            // Uses the device width string from the shared class, parsed here, as the image width
            // and downsample width.
            var carousel = new CarouselLayout
            {
                AutoSlide = false, //auto slide
                ItemTemplate = new DataTemplate(() =>
                {
                    // We need to use the ContentView class here, because in a DataTemplate we cannot return a View object
                    var grid = new ContentView //ContentView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };
                    grid.BackgroundColor = Color.White;
                    var image = new CachedImage
                    {
                        Aspect = Aspect.AspectFit,
                        WidthRequest = MaxWidth,
                        MinimumWidthRequest = MaxWidth,
                        DownsampleWidth = MaxWidth,
                        BackgroundColor = Color.White,
                        DownsampleToViewSize = true,
                        RetryCount = 10,
                        RetryDelay = 1000,
                        InvalidateLayoutAfterLoaded = true,
                        LoadingPlaceholder = "LoadingGif.gif",
                        ErrorPlaceholder = "TryAgain.png"
                    };
                    image.SetBinding(CachedImage.SourceProperty, "ImageUrl");
                    
                    image.Success += CachedImage_Success;
                    // This runs each time the template builds an item, so on tablets the header
                    // label is restyled once per page.
                    if (Device.Idiom == (TargetIdiom.Tablet))
                    {
                        TestCh.FontSize = 35;
                        TestCh.Style = (Style)Application.Current.Resources["labelHeaderBoldStyle"];
                        GridTitel.Padding = new Thickness(10, 25, 30, 25);
                    }
                    grid.Content = image;
                    return grid;
                })
            };
            // Both bindings resolve against the context inherited from bookRelative. TwoWay lets a
            // swipe write CurrentPage back for the tabs to follow.
            carousel.SetBinding(CarouselLayout.ItemsSourceProperty, "Pages");
            carousel.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);
            return carousel;
        }
        private void CachedImage_SizeChanged(object sender, EventArgs e)
        {
            if(!this.IsBusy)
            {
                var cachedImage = sender as CachedImage;
                cachedImage.HeightRequest = cachedImage.Height;
            }
        }
        /// <summary>
        /// Height is the device width over the image width, times the image height. For a 400-wide
        /// screen and an 800×1200 image, rate = 400/800 = 0.5 and the height is 600. When the page
        /// is busy or another resize is running, it waits 300 ms and calls itself again until free.
        /// Any exception is swallowed.
        /// </summary>
        private async void CachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                if (!this.IsBusy && FlagSize)
                {
                    if (e != null)
                        if (sender != null)
                        {
                            FlagSize = false;
                            var cachedImage = sender as CachedImage;

                            var widthOn = e?.ImageInformation?.CurrentWidth;
                            var widthSc = double.Parse(PublicClass.WidthDevice.MyProperty);

                            var HeightOn = e?.ImageInformation?.CurrentHeight;

                            if (widthOn != null && HeightOn != null)
                            {
                                var heightSc = (double?)HeightOn;

                                var w = widthSc;
                                var h = (double?)widthOn;

                                var rate = w / h;

                                var HeightShow = heightSc * rate;

                                // A null height gives -1, which returns the image to automatic
                                // sizing.
                                cachedImage.HeightRequest = HeightShow == null ? -1 : (double)HeightShow;
                            }
                            FlagSize = true;
                        }

                }
                else {
                    await Task.Delay(300);
                    CachedImage_Success(sender, e);
                }
            } catch { }
        }
        private void CachedImage_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            var cachedImage = sender as CachedImage;
            // The retry tap is attached only once, even if loading fails repeatedly.
            if (cachedImage.GestureRecognizers.Count == 0)
            {
                var tgr = new TapGestureRecognizer();
                tgr.Tapped += CachedImage_Click;
                cachedImage.GestureRecognizers.Add(tgr);
            }
        }
        private async void CachedImage_Click(object sender, EventArgs e)
        {
            var cachedImage = sender as CachedImage;
            // Only a source string with exactly two colons is handled. Parts one and two are
            // rejoined, so "a:b:c" becomes "b:c".
            var URL = cachedImage.Source.ToString().Split(':');
            if (URL.Length == 3)
            {
                var pa = cachedImage.Parent as ContentView;
                var WV = new WebView
                {
                    HeightRequest = pa.Height,
                    WidthRequest = pa.Width
                };
                var htmlSource = new HtmlWebViewSource();
                string Uri = URL[1] + ":" + URL[2];
                // The HTML stretches the image to the view's full width with automatic height. The
                // WebView then replaces the image inside its ContentView.
                htmlSource.Html = @"<html><body><style> img { width:100% !important; height: auto !important;}</style><img src='" + Uri + "' /></body></html>";
                WV.Source = htmlSource;
                pa.Content = WV;
            }
        }
        private View CreateTabs()
        {
            var tabView = new PagerIndicatorTabs
            {
                HorizontalOptions = LayoutOptions.Start
            };
            // Binds to the same Pages and CurrentPage as the carousel, so selecting a tab moves
            // the carousel and the reverse.
            tabView.SetBinding(PagerIndicatorTabs.ItemsSourceProperty, "Pages");
            tabView.SetBinding(PagerIndicatorTabs.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);
            return tabView;
        }

    }
}
