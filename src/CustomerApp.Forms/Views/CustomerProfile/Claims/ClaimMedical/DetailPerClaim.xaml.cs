/*
 * Builds a claim-detail page entirely in code: four rounded summary blocks and a footer are
 * stacked vertically inside a scroll view, under an application-wide control template. Each block
 * is a grid whose columns follow a 50/25/25 star split, so descriptions and the two amount columns
 * line up from block to block. All four blocks start hidden, and their value grids and total
 * labels are created empty. The fields keep references to those blocks, labels and inner grids so
 * they can be shown and filled after construction. Styles and the template are looked up in
 * Application.Current.Resources, so the application and those keys must exist before the page is
 * built.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPerClaim : ContentPage
    {
        /// <summary>
        /// Shared by every instance; used for the header bars, gray text and highlighted amounts
        /// respectively.
        /// </summary>
        private static readonly Color HeaderBarColor = Color.FromHex("#4FC3F7");
        private static readonly Color TextGrayColor = Color.FromHex("#666666");
        private static readonly Color AccentBlueColor = Color.FromHex("#0057A8");

        private MainMenuModel TabMenuModel;
        private StackLayout Mainstack;
        private GridRadius Block1;
        private Label Lb1;
        private Grid GdMainData;
        private Label Sum1;
        private Label Sum2;
        private GridRadius Block2;
        private Label Lb2;
        private Grid GdBlock2;
        private GridRadius Block3;
        private Label LbHead3;
        private Grid GdBlock3;
        private GridRadius Block4;
        private Label LbHead4;
        private Grid GdBlock4;
        private Label LbCall;

        /// <summary>
        /// All layout is built by the private InitializeComponent below rather than from XAML
        /// markup.
        /// </summary>
        public DetailPerClaim()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets page-level properties first, then appends the blocks and the footer in order;
        /// StackLayout shows its children top to bottom in that same order.
        /// </summary>
        private void InitializeComponent()
        {
            TabMenuModel = new MainMenuModel();

            NavigationPage.SetHasNavigationBar(this, false);
            ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
            Title = "รายละเอียดแยกตามสัญญาเพิ่มเติม";
            BackgroundColor = Color.FromHex("#F2F2F2");
            BindingContext = TabMenuModel;

            Mainstack = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.FromHex("#E8E8E8"),
                Spacing = 20
            };

            Mainstack.Children.Add(BuildBlock1());
            Mainstack.Children.Add(BuildBlock2());
            Mainstack.Children.Add(BuildBlock3());
            Mainstack.Children.Add(BuildBlock4());
            Mainstack.Children.Add(BuildFooter());

            Content = new ScrollView
            {
                BackgroundColor = Color.FromHex("#E8E8E8"),
                Content = Mainstack
            };
        }

        /// <summary>
        /// Five rows: a colored header, column titles, a one-unit divider line, the value grid, and
        /// a totals row. Block1 is created hidden like every other block.
        /// </summary>
        private GridRadius BuildBlock1()
        {
            Block1 = CreateBlock(Color.White);

            var grid = CreateBlockGrid(Color.White);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // A fixed height of 1 turns the BoxView placed in this row into a thin separator.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddAmountColumns(grid);

            // The bar and the label share row 0 across all three columns; the label is added
            // later, so it draws on top and the bar acts as its background.
            grid.Children.Add(Place(new BoxView { BackgroundColor = HeaderBarColor }, 0, 0, 3));

            Lb1 = CreateHeaderLabel("ค่ารักษาพยาบาลตามกรมธรรม์เลขที่ XXXXXX");
            grid.Children.Add(Place(Lb1, 0, 0, 3));

            grid.Children.Add(Place(new BoxView { BackgroundColor = Color.FromHex("#F5F5F5") }, 1, 0, 3));
            grid.Children.Add(Place(CreateColumnTitle("เงินตามใบเสร็จ"), 1, 1));
            grid.Children.Add(Place(CreateColumnTitle("เงินอนุมัติจ่าย"), 1, 2));

            grid.Children.Add(Place(new BoxView { BackgroundColor = Color.FromHex("#CCCCCC") }, 2, 0, 3));

            // Given the same three proportional columns as the outer grid, so values placed in it
            // sit under the matching column titles.
            GdMainData = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            AddAmountColumns(GdMainData);
            grid.Children.Add(Place(GdMainData, 3, 0, 3));

            grid.Children.Add(Place(new BoxView { BackgroundColor = Color.WhiteSmoke }, 4, 0, 3));

            var totalLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = TextGrayColor,
                Text = "รวม",
                Margin = new Thickness(10),
                Style = GetStyle("labelHeaderBoldStyle")
            };
            // The totals row uses one cell per column: caption in column 0, Sum1 under the first
            // amount title, Sum2 under the second.
            grid.Children.Add(Place(totalLabel, 4, 0));

            // Sum1 and Sum2 start with no text.
            Sum1 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextColor = TextGrayColor,
                Margin = new Thickness(10),
                Style = GetStyle("labelHeaderBoldStyle")
            };
            grid.Children.Add(Place(Sum1, 4, 1));

            Sum2 = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextColor = AccentBlueColor,
                Margin = new Thickness(10),
                Style = GetStyle("labelHeaderBoldStyle")
            };
            grid.Children.Add(Place(Sum2, 4, 2));

            Block1.Children.Add(grid);
            return Block1;
        }

        /// <summary>
        /// Same layout as the other detail blocks: a header in row 0, then a two-column detail grid
        /// over a background box in row 1.
        /// </summary>
        private GridRadius BuildBlock2()
        {
            Block2 = CreateBlock(Color.WhiteSmoke);

            var grid = CreateBlockGrid(Color.WhiteSmoke);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddAmountColumns(grid);

            grid.Children.Add(Place(new BoxView { BackgroundColor = HeaderBarColor }, 0, 0, 3));

            Lb2 = CreateHeaderLabel("ค่ารักษาพยาบาลเนื่องจากอุบัติเหตุ [อบ.3]");
            grid.Children.Add(Place(Lb2, 0, 0, 3));

            grid.Children.Add(Place(new BoxView { BackgroundColor = Color.WhiteSmoke }, 1, 0, 3));

            // Created with columns but no rows or children.
            GdBlock2 = CreateDetailGrid();
            grid.Children.Add(Place(GdBlock2, 1, 0, 3));

            Block2.Children.Add(grid);
            return Block2;
        }

        /// <summary>
        /// Three Auto rows are declared, but only rows 0 and 1 receive children.
        /// </summary>
        private GridRadius BuildBlock3()
        {
            Block3 = CreateBlock(Color.WhiteSmoke);

            var grid = CreateBlockGrid(Color.WhiteSmoke);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddAmountColumns(grid);

            grid.Children.Add(Place(new BoxView { BackgroundColor = HeaderBarColor }, 0, 0, 3));

            LbHead3 = CreateHeaderLabel("ค่ารักษาพยาบาลผู้ป่วยนอก");
            grid.Children.Add(Place(LbHead3, 0, 0, 3));

            grid.Children.Add(Place(new BoxView { BackgroundColor = Color.WhiteSmoke }, 1, 0, 3));

            GdBlock3 = CreateDetailGrid();
            grid.Children.Add(Place(GdBlock3, 1, 0, 3));

            Block3.Children.Add(grid);
            return Block3;
        }

        /// <summary>
        /// Built like Block2 but with a white border and white grid background.
        /// </summary>
        private GridRadius BuildBlock4()
        {
            Block4 = CreateBlock(Color.White);

            var grid = CreateBlockGrid(Color.White);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddAmountColumns(grid);

            grid.Children.Add(Place(new BoxView { BackgroundColor = HeaderBarColor }, 0, 0, 3));

            LbHead4 = CreateHeaderLabel("ค่ารักษาพยาบาลฆาตกรรมจลาจล [ฆจ.3]");
            grid.Children.Add(Place(LbHead4, 0, 0, 3));

            grid.Children.Add(Place(new BoxView { BackgroundColor = Color.WhiteSmoke }, 1, 0, 3));

            GdBlock4 = CreateDetailGrid();
            grid.Children.Add(Place(GdBlock4, 1, 0, 3));

            Block4.Children.Add(grid);
            return Block4;
        }

        /// <summary>
        /// Two note rows, each with its marker in a 30-unit column and wrapping text in the star
        /// column, then the call line in row 2 spanning both columns. The footer has no IsVisible
        /// setting, so it shows even while every block is hidden.
        /// </summary>
        private Grid BuildFooter()
        {
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            grid.Children.Add(Place(CreateNoteLabel("*"), 0, 0));
            grid.Children.Add(Place(CreateNoteLabel("รวมค่ารักษาพยาบาลที่เกี่ยวข้องกับการรักษาอื่นๆ ทั้งหมด เช่น ค่ายา ค่าเวชภัณฑ์ การตรวจวินิจฉัยต่างๆ เป็นต้น"), 0, 1));
            grid.Children.Add(Place(CreateNoteLabel("**"), 1, 0));
            grid.Children.Add(Place(CreateNoteLabel("เป็นไปตามเงื่อนไขและข้อยกเว้นตามแต่ละสัญญาที่ระบุในกรมธรรม์"), 1, 1));

            var callStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // The stack has zero spacing, so the leading space in LbCall's text is what separates
            // the number from this caption.
            callStack.Children.Add(new Label
            {
                Text = "สอบถามข้อมูล ติดต่อ Call center โทร.",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                Style = GetStyle("labelStyle")
            });

            LbCall = new Label
            {
                Text = " 02-000-0000",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = AccentBlueColor,
                Style = GetStyle("labelStyle")
            };
            callStack.Children.Add(LbCall);

            // Row 2, column 0, span 2, so the centered stack can use the full footer width.
            grid.Children.Add(Place(callStack, 2, 0, 2));
            return grid;
        }

        /// <summary>
        /// The same color is passed for the border and the inner grid's background in each Build
        /// method, so the two blend. IsVisible is false here, which hides every block until it is
        /// set true.
        /// </summary>
        private static GridRadius CreateBlock(Color borderColor)
        {
            return new GridRadius
            {
                BorderColor = borderColor,
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RoundedCornerRadius = 8,
                IsVisible = false
            };
        }

        private static Grid CreateBlockGrid(Color backgroundColor)
        {
            return new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = backgroundColor
            };
        }

        /// <summary>
        /// The star column takes the remaining width and the Auto column sizes to its widest child;
        /// for example, at 300 units wide with an 80-unit child in column 1, column 0 gets 220.
        /// </summary>
        private static Grid CreateDetailGrid()
        {
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            return grid;
        }

        /// <summary>
        /// Star values .5, .25 and .25 give a 2:1:1 split; at 400 units of width the columns are
        /// 200, 100 and 100. Every block grid and GdMainData call this, which keeps their columns
        /// aligned.
        /// </summary>
        private static void AddAmountColumns(Grid grid)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star) });
        }

        /// <summary>
        /// White text with a 5-unit side margin, vertically centered over the colored bar placed in
        /// the same cell.
        /// </summary>
        private static Label CreateHeaderLabel(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = Color.White,
                Margin = new Thickness(5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetStyle("labelHeaderStyle")
            };
        }

        private static Label CreateColumnTitle(string text)
        {
            return new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = TextGrayColor,
                Text = text,
                Margin = new Thickness(10),
                Style = GetStyle("labelStyle")
            };
        }

        private static Label CreateNoteLabel(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = Color.Gray,
                Style = GetStyle("labelStyle")
            };
        }

        /// <summary>
        /// Takes row before column. It sets the attached Grid properties and returns the same view,
        /// so the call can sit directly inside Children.Add; columnSpan defaults to 1.
        /// </summary>
        private static T Place<T>(T view, int row, int column, int columnSpan = 1) where T : View
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
            return view;
        }

        /// <summary>
        /// Reads the style from the application resources at build time; the cast expects a Style,
        /// and a missing key makes the dictionary lookup throw.
        /// </summary>
        private static Style GetStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }
    }
}
