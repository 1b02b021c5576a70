using System.Json;
using CustomerApp;
using CustomerApp.Model;
using CustomerApp.Views;
using CustomerApp.Controls;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class GuaranteeForFamilySearch : ContentPage
    {
        public DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var root = new Frame
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 0, 0, 0),
                    HasShadow = false,
                    IsClippedToBounds = true,
                    CornerRadius = 10,
                    WidthRequest = new OnIdiom<double> { Phone = 265, Tablet = 400 },
                };

                Grid gridCard1 = new Grid
                {
                    RowSpacing = 0,
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = new OnIdiom<GridLength> { Phone = new GridLength(149.06), Tablet = new GridLength(225) }
                        },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = new GridLength(40) },
                    },
                    
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                };


                CachedImage CachedImage = new CachedImage();
                CachedImage.SetValue(Grid.ColumnProperty, 0);
                CachedImage.SetValue(Grid.RowProperty, 0);
                CachedImage.SetBinding(CachedImage.SourceProperty, new Binding("Image"));
                CachedImage.SetValue(CachedImage.MarginProperty, new Thickness(0, 0, 0, 0));
                CachedImage.SetValue(CachedImage.AspectProperty, Aspect.AspectFit);
                CachedImage.SetValue(CachedImage.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                CachedImage.SetValue(CachedImage.LoadingPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("default_Product"));
                CachedImage.SetValue(CachedImage.ErrorPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("default_Product"));
                CachedImage.SetValue(CachedImage.WidthRequestProperty, (double)new OnIdiom<double> { Phone = 265, Tablet = 400 });

                gridCard1.Children.Add(CachedImage);

                Label lblTitle = new Label();
                lblTitle.SetValue(Grid.ColumnProperty, 0);
                lblTitle.SetValue(Grid.RowProperty, 1);
                lblTitle.SetBinding(Label.TextProperty, new Binding("Title"));
                lblTitle.SetValue(Label.MarginProperty, new Thickness(10));
                lblTitle.FontSize = 30;
                lblTitle.TextColor = Color.FromHex("#0A5DAB");
                lblTitle.Style = Application.Current.Resources["labelBoldStyle"] as Style;
                lblTitle.FontAttributes = FontAttributes.None;
                gridCard1.Children.Add(lblTitle);


                Grid gridItem = new Grid();
                gridItem.SetValue(Grid.MarginProperty, new Thickness(10, 0, 10, 0));
                gridItem.SetValue(Grid.RowSpacingProperty, 2d);

                gridItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gridItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gridItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gridItem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                gridItem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                gridItem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


                Image imgRight11 = new Image();
                imgRight11.SetValue(Grid.ColumnProperty, 0);
                imgRight11.SetValue(Grid.RowProperty, 0);
                imgRight11.Source = "VectorSmart1";
                imgRight11.WidthRequest = 15;
                imgRight11.HeightRequest = 15;
                imgRight11.Margin = new Thickness(0, 2, 0, 0);
                imgRight11.VerticalOptions = LayoutOptions.Start;
                gridItem.Children.Add(imgRight11);

                Label lblFamilyName11 = new Label();
                lblFamilyName11.SetValue(Grid.ColumnProperty, 1);
                lblFamilyName11.SetValue(Grid.RowProperty, 0);
                lblFamilyName11.SetBinding(Label.TextProperty, new Binding("Description1"));
                lblFamilyName11.SetValue(Label.MarginProperty, new Thickness(0, 0, 0, 0));
                lblFamilyName11.Style = Application.Current.Resources["labelBoldStyle"] as Style;
                lblFamilyName11.VerticalTextAlignment = TextAlignment.Start;
                gridItem.Children.Add(lblFamilyName11);



                Image imgRight22 = new Image();
                imgRight22.SetValue(Grid.ColumnProperty, 0);
                imgRight22.SetValue(Grid.RowProperty, 1);
                imgRight22.Source = "VectorSmart1";
                imgRight22.WidthRequest = 15;
                imgRight22.HeightRequest = 15;
                imgRight22.Margin = new Thickness(0, 2, 0, 0);
                imgRight22.VerticalOptions = LayoutOptions.Start;
                gridItem.Children.Add(imgRight22);

                Label lblFamilyName22 = new Label();
                lblFamilyName22.SetValue(Grid.ColumnProperty, 1);
                lblFamilyName22.SetValue(Grid.RowProperty, 1);
                lblFamilyName22.SetBinding(Label.TextProperty, new Binding("Description2"));
                lblFamilyName22.SetValue(Label.MarginProperty, new Thickness(0, 0, 0, 0));
                lblFamilyName22.Style = Application.Current.Resources["labelBoldStyle"] as Style;
                lblFamilyName22.VerticalTextAlignment = TextAlignment.Start;
                gridItem.Children.Add(lblFamilyName22);




                Image imgRight33 = new Image();
                imgRight33.SetValue(Grid.ColumnProperty, 0);
                imgRight33.SetValue(Grid.RowProperty, 2);
                imgRight33.Source = "VectorSmart1";
                imgRight33.WidthRequest = 15;
                imgRight33.HeightRequest = 15;
                imgRight33.Margin = new Thickness(0, 2, 0, 0);
                imgRight33.VerticalOptions = LayoutOptions.Start;
                gridItem.Children.Add(imgRight33);

                Label lblFamilyName33 = new Label();
                lblFamilyName33.SetValue(Grid.ColumnProperty, 1);
                lblFamilyName33.SetValue(Grid.RowProperty, 2);
                lblFamilyName33.SetBinding(Label.TextProperty, new Binding("Description3"));
                lblFamilyName33.SetValue(Label.MarginProperty, new Thickness(0, 0, 0, 0));
                lblFamilyName33.Style = Application.Current.Resources["labelBoldStyle"] as Style;
                lblFamilyName33.VerticalTextAlignment = TextAlignment.Start;
                gridItem.Children.Add(lblFamilyName33);



                Image imgRight44 = new Image();
                imgRight44.SetValue(Grid.ColumnProperty, 0);
                imgRight44.SetValue(Grid.RowProperty, 3);
                imgRight44.Source = "VectorSmart1";
                imgRight44.WidthRequest = 15;
                imgRight44.HeightRequest = 15;
                imgRight44.Margin = new Thickness(0, 2, 0, 0);
                imgRight44.VerticalOptions = LayoutOptions.Start;
                gridItem.Children.Add(imgRight44);

                Label lblFamilyName44 = new Label();
                lblFamilyName44.SetValue(Grid.ColumnProperty, 1);
                lblFamilyName44.SetValue(Grid.RowProperty, 3);
                lblFamilyName44.SetBinding(Label.TextProperty, new Binding("Description4"));
                lblFamilyName44.SetValue(Label.MarginProperty, new Thickness(0, 0, 0, 0));
                lblFamilyName44.Style = Application.Current.Resources["labelBoldStyle"] as Style;
                lblFamilyName44.VerticalTextAlignment = TextAlignment.Start;
                gridItem.Children.Add(lblFamilyName44);



                StackLayout stack = new StackLayout();
                stack.SetValue(Grid.ColumnProperty, 0);
                stack.SetValue(Grid.RowProperty, 2);
                stack.SetValue(Grid.MarginProperty, new Thickness(0, 0, 0, 20));
                stack.SetValue(Grid.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
                stack.SetValue(StackLayout.SpacingProperty, 5d);
                stack.Children.Add(gridItem);

                gridCard1.Children.Add(stack);


                StackLayout grid1 = new StackLayout();
                grid1.SetValue(Grid.ColumnProperty, 0);
                grid1.SetValue(Grid.RowProperty, 3);
                grid1.SetValue(Grid.VerticalOptionsProperty, LayoutOptions.End);
                grid1.SetValue(Grid.MarginProperty, new Thickness(0, -3, 0, 0));
                grid1.BackgroundColor = Color.FromHex("#0057A8");


                Label lblProduct = new Label();
                lblProduct.Text = "สนใจผลิตภัณฑ์";
                lblProduct.Style = Application.Current.Resources["labelBoldStyle"] as Style;
                lblProduct.TextColor = Color.White;
                lblProduct.FontSize = 32;
                lblProduct.HorizontalOptions = LayoutOptions.CenterAndExpand;
                lblProduct.Margin = new Thickness(0, 5, 0, 0);

                grid1.Children.Add(lblProduct);

                TapGestureRecognizer image_tapped = new TapGestureRecognizer();
                image_tapped.Tapped += ProductDetail_Tapped;
                image_tapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("URL"));
                grid1.GestureRecognizers.Add(image_tapped);

                gridCard1.Children.Add(grid1);
                root.Content = gridCard1;

                return root;
            });


        }
    }
}
