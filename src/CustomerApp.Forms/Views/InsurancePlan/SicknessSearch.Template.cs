/*
 * CreatePlanTemplate returns a DataTemplate that builds one fixed-width, rounded card for each
 * bound item. Each card holds an image, a title, four bulleted description lines, a premium bar
 * and a tappable bottom bar. Every changing value comes from a binding on the item's
 * BindingContext (Image, Title, Description1 to Description4, Premium, URL), attached inline
 * through WithBinding. The bottom bar's tap recognizer carries the item's URL as its command
 * parameter and raises ProductDetail_Tapped. Widths and the image row height switch between phone
 * and tablet values through OnIdiom.
 */
using CustomerApp.Model;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class SicknessSearch : ContentPage
    {
 
        /// <summary>
        /// Calls SetBinding and hands the same object back typed as T, so a view can be created,
        /// bound and placed in a collection initializer in one expression; the path is resolved
        /// against whatever BindingContext the target inherits, here the templated item.
        /// </summary>
        private static T WithBinding<T>(T target, BindableProperty property, string path) where T : BindableObject
        {
            target.SetBinding(property, path);
            // Returning the target instead of void is what allows the inline use, and the generic
            // constraint keeps the concrete type, so callers still get a CachedImage or Label
            // back.
            return target;
        }

        /// <summary>
        /// Only describes the layout; no views exist until the consuming view asks the template for
        /// content.
        /// </summary>
        private DataTemplate CreatePlanTemplate()
        {
            // The factory overload runs this lambda for each created item, so every card gets its
            // own view tree and its own gesture recognizer instead of sharing one instance across
            // items.
            return new DataTemplate(() =>
            {
                // CommandParameter is bound to the item's URL, so the Parameter of the tapped
                // event args holds that card's value when the handler runs.
                var productDetailTap = WithBinding(new TapGestureRecognizer(), TapGestureRecognizer.CommandParameterProperty, "URL");
                // Subscribed inside the factory because each card has a new recognizer;
                // subscribing once outside would cover only a single instance.
                productDetailTap.Tapped += ProductDetail_Tapped;

                // The card is one column and five rows: the image (149.06 on phone, 225 on
                // tablet), the title sized to its text, the description block taking the remaining
                // star space, then two fixed 40-unit bars. Child entries read as {view, column,
                // row}, so "0, 3" is column 0, row 3. Padding 0 with IsClippedToBounds and
                // CornerRadius 10 lets the image and coloured bars run to the edge while being
                // trimmed to the rounded corners.
                return new Frame
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    IsClippedToBounds = true,
                    CornerRadius = 10,
 
                    WidthRequest = new OnIdiom<double> { Phone = 265, Tablet = 400 },
                    Content = new Grid
                    {
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        RowDefinitions =
                        {
                             new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 149.06, Tablet = 225 } },
                                new RowDefinition { Height = GridLength.Auto },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) } ,
                                new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }
                            
                        },
                        ColumnDefinitions = {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                            
                        },


                        Children = {

                            { WithBinding(new CachedImage {
                                Margin = 0,
                                Aspect = Aspect.AspectFit,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                LoadingPlaceholder = ImageSource.FromFile("default_Product"),
                                ErrorPlaceholder = ImageSource.FromFile("default_Product"),
                                WidthRequest = new OnIdiom<double> { Phone = 265, Tablet = 400 }

                            }, CachedImage.SourceProperty, "Image"), 0, 0 },


                            { WithBinding(new Label {
                                Margin = new Thickness(10,10,10,10),
                                FontSize = 30,
                                TextColor = new Color((double)10/255, (double)93/255, (double)171/255),
                                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                     
                                FontAttributes = FontAttributes.None,


                            }, Label.TextProperty, "Title"), 0, 1 },

                            { new StackLayout{
                               // The bottom margin of 20 keeps the description lines clear of the
                               // premium bar in row 3, and StartAndExpand pins them to the top of
                               // the star row.
                               Margin= new Thickness(0, 0, 0, 20),
                               VerticalOptions=LayoutOptions.StartAndExpand,
                                Spacing=5,
                                Children={

                                    new Grid{
                                    // Two columns: the Auto column fits the 15x15 bullet icons,
                                    // and the star column gives the labels the rest of the width,
                                    // so long descriptions wrap rather than shifting the icons.
                                    Margin = new Thickness(10,0,10,0),
                                    RowSpacing=2,
                                      RowDefinitions = {
                                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                                
                                                },
                                        ColumnDefinitions = {
                                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                                },
                                        Children={
                                            { new Image{
                                                // Each bullet pairs with the label in the same row;
                                                // the 2-unit top margin and Start alignment keep the
                                                // icon level with the first text line when a
                                                // description wraps.
                                                Source="VectorSmart1",
                                                WidthRequest=15,
                                                HeightRequest=15,
                                               Margin=new Thickness(0,2,0,0),
                                               VerticalOptions=LayoutOptions.Start,
                                            }, 0, 0 },
                                            { WithBinding(new Label {
                                                Margin = new Thickness(0),
                                                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                VerticalTextAlignment=TextAlignment.Start,
                                            }, Label.TextProperty, "Description1"), 1, 0 },

                                            { new Image{
                                                // Row 1, paired with Description2. All four rows
                                                // repeat the same icon and label settings, so a
                                                // change to the bullet look must be made in each of
                                                // them.
                                                Source="VectorSmart1",
                                                WidthRequest=15,
                                                HeightRequest=15,
                                                Margin=new Thickness(0,2,0,0),
                                                VerticalOptions=LayoutOptions.Start,
                                            }, 0, 1 },
                                            { WithBinding(new Label {
                                                Margin = new Thickness(0),
                                                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                VerticalTextAlignment=TextAlignment.Start,
                                            }, Label.TextProperty, "Description2"), 1, 1 },

                                            { new Image{
                                                // Row 2, paired with Description3. The icon is shown
                                                // even when the bound text is empty, since nothing
                                                // here hides it.
                                                Source="VectorSmart1",
                                                WidthRequest=15,
                                                HeightRequest=15,
                                               Margin=new Thickness(0,2,0,0),
                                               VerticalOptions=LayoutOptions.Start,
                                            }, 0, 2 },
                                            { WithBinding(new Label {
                                                Margin = new Thickness(0),
                                                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                VerticalTextAlignment=TextAlignment.Start,
                                            }, Label.TextProperty, "Description3"), 1, 2 },

                                             { new Image{
                                                // Row 3, the last of the four Auto rows; a fifth
                                                // description would need another RowDefinition as
                                                // well as another icon and label.
                                                Source="VectorSmart1",
                                                WidthRequest=15,
                                                HeightRequest=15,
                                               Margin=new Thickness(0,2,0,0),
                                                VerticalOptions=LayoutOptions.Start,
                                            }, 0, 3 },


                                            { WithBinding(new Label {
                                                Margin = new Thickness(0),
                                                Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                                VerticalTextAlignment=TextAlignment.Start,
                                            }, Label.TextProperty, "Description4"), 1, 3 }
                                        }

                                    },

                                },
                            }, 0, 2 },

                            { new StackLayout{
                                // Color takes components from 0 to 1, so byte values are divided
                                // by 255. The double cast matters: 166/255 in integers is 0, while
                                // (double)166/255 is about 0.651. The title colour uses the same
                                // conversion. This bar fills the 40-unit row 3 and shows the bound
                                // Premium text centred.
                                Margin = new Thickness(0,0,0,0),
                                BackgroundColor = new Color(0, (double)166/255, (double)230/255),
                                Children={
                                    WithBinding(new Label{
                                    Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                    TextColor=Color.White,
                                    FontSize=28,
                                    HorizontalOptions=LayoutOptions.CenterAndExpand,
                                    Margin=new Thickness(0,5,0,0),

                                }, Label.TextProperty, "Premium")
                                }
                            
                            }, 0, 3 },

                            { new StackLayout{
                              // Last row. The recognizer is attached to the whole bar, so a tap
                              // anywhere on it fires the handler with this card's URL.
                              Margin = new Thickness(0,0,0,0),
                                BackgroundColor = new Color(0, (double)87/255, (double)168/255),
                                GestureRecognizers = { productDetailTap },
                                Children={

                                    new Label{
                                        // Fixed text, the same on every card and not bound like
                                        // the other labels. FontSize 32 and the white colour are
                                        // set locally, so they take precedence over the shared
                                        // style's setters.
                                        Text="สนใจผลิตภัณฑ์",
                                        Style = (Style)Application.Current.Resources["labelBoldStyle"],
                                        TextColor=Color.White,
                                        FontSize=32,
                                        HorizontalOptions=LayoutOptions.CenterAndExpand,
                                        Margin=new Thickness(0,5,0,0),

                                    }
                                }
                            
                            }, 0, 4 },
                        }
                    }
                };
            });
        }
    }
}
