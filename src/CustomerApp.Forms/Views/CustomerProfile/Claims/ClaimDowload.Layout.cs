/*
 * Builds the claim-document download screen's collapsible sections and handles the page's
 * lifecycle. CreateDesign turns one ClaimDownloadModel into a StackLayout holding a tappable
 * header grid and a hidden detail grid. Tapping the header shows or hides the detail. Tapping a
 * document's download icon pushes a WebShowPDF page for that document's URL and then logs an
 * analytics event. Every download tap in every section checks and sets the page-level CountLoad
 * counter, so one push runs at a time. OnAppearing checks connectivity before calling RefreshData,
 * and Responsive enlarges margins and icons only on tablets.
 */
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    public partial class ClaimDowload : ContentPage
    {
        /// <summary>
        /// Returns a self-contained section whose only ties back to the page are its tap handlers.
        /// Those handlers use CountLoad, Navigation and eventTracker when they run, not when the
        /// layout is built.
        /// </summary>
        StackLayout CreateDesign(Model.ClaimDownloadModel item)
        {
            // Spacing 0 keeps the header and detail grids flush, so the section reads as one
            // block.
            StackLayout MainLayout = new StackLayout()
            {
                Spacing = 0
            };

            // The header grid has one star column and one auto row, so it is as wide as the
            // section and as tall as its title row. Its tap recognizer is attached near the end of
            // the method, once GDDetail exists.
            Grid GDClose = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star),
                        }
                },
                RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto) }
                    }
            };
            MainLayout.Children.Add(GDClose);

            StackLayout SLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        // The group description is the title shown here. It is also captured as
                        // GroupName for the WebShowPDF title and the analytics event name.
                        Text = item.DESCRIPTION,
                        TextColor = Color.FromHex("#0057a8"),
                        VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(12,12,5,12),
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                    },
                    new Image
                    {
                        WidthRequest = 15,
                        Margin = new Thickness(0,0,12,0),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Source = ImageSource.FromFile("ArrowBlue.png")
                    }
                }
            };
            GDClose.Children.Add(SLayout, 0, 0);

            // The second column is 0.3 of the first, so the name column gets about 1/1.3 ≈ 77% of
            // the width and the icon column about 23%. IsVisible false means every section starts
            // collapsed.
            Grid GDDetail = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(0.3, GridUnitType.Star),
                    }
                },
                IsVisible = false
            };
            // An empty DOCUMENT list skips the loop and falls to the single message label in the
            // else branch.
            if (item.DOCUMENT.Count > 0)
            {
                // RowStack is the next free row; it advances by two per document.
                int RowStack = 0;
                // Each document takes two rows: one for its name and icon, the next for its
                // progress bar. With three documents the names land in rows 0, 2 and 4, the bars
                // in rows 1, 3 and 5, and RowStack ends at 6.
                for (int i = 0; i < item.DOCUMENT.Count; i++)
                {
                    GDDetail.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // A lone document gets a top margin of 12, matching the header. In a list the
                    // top margin is 8, so stacked names sit closer together.
                    if (item.DOCUMENT.Count == 1)
                    {
                        GDDetail.Children.Add(new Label
                        {
                            Text = item.DOCUMENT[i].DOC_NAME,
                            TextColor = Color.FromHex("#0057a8"),
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(12, 12, 10, 12),
                            Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                        }, 0, RowStack);
                    }
                    else
                    {
                        GDDetail.Children.Add(new Label
                        {
                            Text = item.DOCUMENT[i].DOC_NAME,
                            TextColor = Color.FromHex("#0057a8"),
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(12, 8, 10, 12),
                            Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                        }, 0, RowStack);
                    }

                    // The icon is wrapped in a StackLayout so the tap recognizer added below has a
                    // container to attach to, placed in column 1.
                    StackLayout btnEvent = new StackLayout
                    {
                        Children =
                        {
                            new Image
                            {
                                WidthRequest = 15,
                                Margin = new Thickness(0,8,12,0),
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.EndAndExpand ,
                                Source = ImageSource.FromFile("downloadBlue.png")
                            }
                        }
                    };
                    GDDetail.Children.Add(btnEvent, 1, RowStack);

                    // Moves to the row reserved for this document's progress bar.
                    RowStack = RowStack + 1;

                    //Progress Bar
                    GDDetail.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // The bar is created hidden and is not shown anywhere in this method.
                    ProgressBar progressBar = new ProgressBar() {
                        IsVisible = false
                    };
                    GDDetail.Children.Add(progressBar, 0, RowStack);
                    // Spanning both columns stretches the bar under the name and the icon.
                    Grid.SetColumnSpan(progressBar, 2);
                    // Moves past the bar row, so the next document starts on a fresh row.
                    RowStack = RowStack + 1;
                    // These values are copied into per-iteration locals because the command runs
                    // later. A C# for-loop variable is shared across iterations, so reading
                    // item.DOCUMENT[i] inside the lambda would see i equal to Count and index out
                    // of range.
                    var URL = item.DOCUMENT[i].URL;
                    var DOC_NAME = item.DOCUMENT[i].DOC_NAME;
                    var GroupName = item.DESCRIPTION;
                    btnEvent.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async a =>
                        {
                            // CountLoad is a re-entrancy guard. A second tap while PushAsync is
                            // still awaited finds it at 1 and does nothing, which prevents
                            // stacking duplicate PDF pages.
                            if (CountLoad == 0)
                            {
                                CountLoad = CountLoad + 1;
                                await Navigation.PushAsync(new WebShowPDF(URL, GroupName));
                                // The event is sent only after the push completes. Its name is
                                // "click-download_form-" followed by the group description, and
                                // DOC_NAME is passed as a separate parameter.
                                eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-download_form-" + GroupName, "", null, null, null, null, DOC_NAME, null));
                                // The reset re-enables downloads from any section.
                                CountLoad = 0;
                            }
                        })
                    });
                }
            }
            else
            {
                // With no documents, one auto row holds a centred message label instead of name
                // and icon rows.
                GDDetail.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                GDDetail.Children.Add(new Label
                {
                    Text = "ไม่พบข้อมูลเอกสาร",
                    TextColor = Color.FromHex("#0057a8"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(12, 12, 5, 12),
                    Style = (Style)Application.Current.Resources["labelHeaderStyle"]
                }, 0, 0);
                // The last child is the label just added. It spans both columns, which centres it
                // across the full width.
                Grid.SetColumnSpan(GDDetail.Children[GDDetail.Children.Count - 1], 2);
            }
            MainLayout.Children.Add(GDDetail);

            // The header tap is attached after GDDetail is built so the closure can refer to it.
            GDClose.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Each tap flips visibility, so taps alternate between expanding and
                    // collapsing the section.
                    GDDetail.IsVisible = !GDDetail.IsVisible;
                })
            });

            return MainLayout;
        }
        protected override async void OnAppearing()
        {
            // The screen name is recorded before the base call and the opening animation.
            eventTracker.SetScreenName("download_form", null);
            base.OnAppearing();
            // The topmost page of the navigation stack is passed to the opening animation together
            // with this page.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            // Data is only refreshed when a connection is present. Offline, the internet popup is
            // pushed and RefreshData is skipped, so the page keeps whatever content it already
            // had.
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
            // The count check keeps the index from going to -1 when the navigation stack is empty.
            if (Navigation.NavigationStack.Count > 0) await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        #region Responsive
        void Responsive()
        {
            // Only the tablet idiom is handled, so phones and other idioms keep the sizes they
            // already have. Tablets get wider side margins and larger icon widths.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                LbTitle1.Margin = new Thickness(50, 15, 10, 15);
                LbTitle2.Margin = new Thickness(50, 15, 10, 15);
                LbTitle3.Margin = new Thickness(50, 15, 10, 15);
                LbTitle4.Margin = new Thickness(50, 15, 10, 15);
                LbTitle5.Margin = new Thickness(50, 15, 10, 15);
                image1.Margin = new Thickness(10, 10, 50, 10);
                Image2.Margin = new Thickness(10, 10, 50, 10);
                Image3.Margin = new Thickness(10, 10, 50, 10);
                Image4.Margin = new Thickness(10, 10, 50, 10);
                Image5.Margin = new Thickness(10, 10, 50, 10);
                image1.WidthRequest = 20;
                Image2.WidthRequest = 20;
                Image3.WidthRequest = 20;
                Image4.WidthRequest = 20;
                Image5.WidthRequest = 20;
                I1.Margin = new Thickness(10, 20, 50, 10);
                I2.Margin = new Thickness(10, 20, 50, 10);
                I3.Margin = new Thickness(10, 20, 50, 10);
                I4.Margin = new Thickness(10, 20, 50, 10);
                I6.Margin = new Thickness(10, 20, 50, 10);
                I7.Margin = new Thickness(10, 20, 50, 10);
                I5.Margin = new Thickness(10, 20, 50, 10);
                I8.Margin = new Thickness(10, 20, 50, 10);
                I9.Margin = new Thickness(10, 20, 50, 10);
                I10.Margin = new Thickness(10, 20, 50, 10);
                I1.WidthRequest = 25;
                I2.WidthRequest = 25;
                I3.WidthRequest = 25;
                I4.WidthRequest = 25;
                I6.WidthRequest = 25;
                I7.WidthRequest = 25;
                I5.WidthRequest = 25;
                I8.WidthRequest = 25;
                I9.WidthRequest = 25;
                I10.WidthRequest = 25;
                L1.Margin = new Thickness(50, 15, 10, 15);
                L2.Margin = new Thickness(50, 15, 10, 15);
                L3.Margin = new Thickness(50, 15, 10, 15);
                L4.Margin = new Thickness(50, 15, 10, 15);
                L6.Margin = new Thickness(50, 15, 10, 15);
                L7.Margin = new Thickness(50, 15, 10, 15);
                L5.Margin = new Thickness(50, 15, 10, 15);
                L8.Margin = new Thickness(50, 15, 10, 15);
                L9.Margin = new Thickness(50, 15, 10, 15);
                L10.Margin = new Thickness(50, 15, 10, 15);
            }
        }
        #endregion
    }
}
