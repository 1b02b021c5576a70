/*
 * Builds a centered popup alert in code. A 3x3 root grid puts a rounded white frame in its middle
 * cell. The frame's content grid stacks a header row, a body row and a close row. The body row
 * holds six alternative sections in one cell, and only the privilege section starts hidden. Tap
 * gestures send the change-data links, call-center links and close row to handlers on the page.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace CustomerApp.Views.CustomerProfile
{
    public partial class PopupAlertText : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Text of the call link in each of the four account-name sections.
        /// </summary>
        private const string CallCenterNumberText = "02-555-0100";

        public PopupAlertText()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Column stars of 2.5/5/2.5 give the frame half the page width, and the star rows above
        /// and below center it vertically.
        /// </summary>
        private void InitializeComponent()
        {
            Style headerStyle = (Style)Application.Current.Resources["labelHeaderStyle"];
            Color linkColor = Color.FromHex("#055EAC");

            Width0 = new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) };
            Width1 = new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) };
            Width2 = new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) };

            var rootGrid = new Grid();
            rootGrid.ColumnDefinitions.Add(Width0);
            rootGrid.ColumnDefinitions.Add(Width1);
            rootGrid.ColumnDefinitions.Add(Width2);
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            FramePopup = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                CornerRadius = 15,
                IsClippedToBounds = true,
                BackgroundColor = Color.White
            };
            Grid.SetRow(FramePopup, 1);
            Grid.SetColumn(FramePopup, 1);

            var contentGrid = new Grid
            {
                RowSpacing = 20,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 15, 15, 0)
            };
            Grid.SetRow(contentGrid, 1);
            Grid.SetColumn(contentGrid, 1);
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

            // Header
            lbHeadAlert = CreateAlertLabel(null, Color.Gray, headerStyle);
            lbHeadAlert.FontSize = IdiomFontSize(30);
            Grid.SetRow(lbHeadAlert, 0);
            Grid.SetColumn(lbHeadAlert, 0);
            contentGrid.Children.Add(lbHeadAlert);

            // Normal alert
            AlertNormal = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 20 };
            Grid.SetRow(AlertNormal, 1);
            Grid.SetColumn(AlertNormal, 0);
            lbDetailAlertNormal1 = CreateAlertLabel(null, Color.Gray, headerStyle);
            AlertNormal.Children.Add(lbDetailAlertNormal1);
            var normalDetailStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            lbDetailAlertNormal2 = CreateAlertLabel(null, Color.Gray, headerStyle);
            normalDetailStack.Children.Add(lbDetailAlertNormal2);
            lbDetailAlertNormal3 = CreateAlertLabel(null, Color.Gray, headerStyle);
            normalDetailStack.Children.Add(lbDetailAlertNormal3);
            AlertNormal.Children.Add(normalDetailStack);
            contentGrid.Children.Add(AlertNormal);

            // Policy loan, phone
            AlertAccountNameEloan_phone = CreateAlertSection();
            lbDetailAlertAccountName1_phone = CreateAlertLabel("เงื่อนไขการกู้กรมธรรม์ผ่านช่องทางอิเล็กทรอนิกส์", Color.Gray, headerStyle);
            AlertAccountNameEloan_phone.Children.Add(lbDetailAlertAccountName1_phone);
            lbDetailAlertAccountName2_phone = CreateAlertLabel("บัญชีผู้รับเงินต้องเป็นชื่อเดียวกันกับชื่อผู้เอาประกันภัยเท่านั้น", Color.Gray, headerStyle);
            AlertAccountNameEloan_phone.Children.Add(lbDetailAlertAccountName2_phone);
            lbDetailAlertAccountName3_phone = CreateAlertLabel("กรุณาตรวจสอบชื่อบัญชีผู้รับเงินและกรอกข้อมูล", Color.Gray, headerStyle);
            AlertAccountNameEloan_phone.Children.Add(lbDetailAlertAccountName3_phone);
            lbDetailAlertAccountName4_phone = CreateAlertLabel("อีกครั้ง หากท่านมีการเปลี่ยนแปลงชื่อ-นามสกุล", Color.Gray, headerStyle);
            AlertAccountNameEloan_phone.Children.Add(lbDetailAlertAccountName4_phone);
            var eloanPhoneChangeRow = CreateLinkRow(true);
            lbDetailAlertAccountName5_phone = CreateAlertLabel("กรุณาทำรายการ", Color.Gray, headerStyle);
            eloanPhoneChangeRow.Children.Add(lbDetailAlertAccountName5_phone);
            lbDetailAlertAccountName4444_phone = CreateAlertLabel("ขอเปลี่ยนแปลงข้อมูลผู้เอาประกัน", Color.Gray, headerStyle);
            eloanPhoneChangeRow.Children.Add(CreateChangeDataLink(lbDetailAlertAccountName4444_phone));
            AlertAccountNameEloan_phone.Children.Add(eloanPhoneChangeRow);
            var eloanPhoneCallRow = CreateLinkRow(false);
            lbDetailAlertAccountName7_phone = CreateAlertLabel("หรือติดต่อ Call center", Color.Gray, headerStyle);
            eloanPhoneCallRow.Children.Add(lbDetailAlertAccountName7_phone);
            lbDetailAlertAccountName8_phone = CreateAlertLabel(CallCenterNumberText, linkColor, headerStyle);
            eloanPhoneCallRow.Children.Add(CreateCallLink(lbDetailAlertAccountName8_phone));
            AlertAccountNameEloan_phone.Children.Add(eloanPhoneCallRow);
            contentGrid.Children.Add(AlertAccountNameEloan_phone);

            // Policy loan, tablet
            AlertAccountNameEloan_ipad = CreateAlertSection();
            AlertAccountNameEloan_ipad.Children.Add(CreateAlertLabel("เงื่อนไขการกู้กรมธรรม์ผ่านช่องทางอิเล็กทรอนิกส์ บัญชีผู้รับเงินต้องเป็นชื่อเดียวกัน", Color.Gray, headerStyle));
            AlertAccountNameEloan_ipad.Children.Add(CreateAlertLabel("กับชื่อผู้เอาประกันภัยเท่านั้น กรุณาตรวจสอบชื่อบัญชีผู้รับเงินและกรอกข้อมูลอีกครั้ง", Color.Gray, headerStyle));
            lbDetailAlertAccountName4_ipad = CreateAlertLabel("หากท่านมีการเปลี่ยนแปลงชื่อ-นามสกุล กรุณาทำรายการ", Color.Gray, headerStyle);
            AlertAccountNameEloan_ipad.Children.Add(lbDetailAlertAccountName4_ipad);
            var eloanIpadRow = CreateLinkRow(true);
            lbDetailAlertAccountName4444_ipad = CreateAlertLabel("ขอเปลี่ยนแปลงข้อมูลผู้เอาประกัน", Color.Gray, headerStyle);
            eloanIpadRow.Children.Add(CreateChangeDataLink(lbDetailAlertAccountName4444_ipad));
            lbDetailAlertAccountName7_ipad = CreateAlertLabel("หรือติดต่อ Call center", Color.Gray, headerStyle);
            eloanIpadRow.Children.Add(lbDetailAlertAccountName7_ipad);
            lbDetailAlertAccountName8_ipad = CreateAlertLabel(CallCenterNumberText, linkColor, headerStyle);
            eloanIpadRow.Children.Add(CreateCallLink(lbDetailAlertAccountName8_ipad));
            AlertAccountNameEloan_ipad.Children.Add(eloanIpadRow);
            contentGrid.Children.Add(AlertAccountNameEloan_ipad);

            // Deposit withdrawal, phone
            AlertAccountNameEwithdraw_phone = CreateAlertSection();
            lbDetailAlertAccountName1Ewithdraw_phone = CreateAlertLabel("เงื่อนไขการถอนเงินฝากผ่านช่องทางอิเล็กทรอนิกส์", Color.Gray, headerStyle);
            AlertAccountNameEwithdraw_phone.Children.Add(lbDetailAlertAccountName1Ewithdraw_phone);
            lbDetailAlertAccountName2Ewithdraw_phone = CreateAlertLabel("บัญชีผู้รับเงินต้องเป็นชื่อเดียวกันกับชื่อผู้เอาประกันภัยเท่านั้น", Color.Gray, headerStyle);
            AlertAccountNameEwithdraw_phone.Children.Add(lbDetailAlertAccountName2Ewithdraw_phone);
            lbDetailAlertAccountName3Ewithdraw_phone = CreateAlertLabel("กรุณาตรวจสอบชื่อบัญชีผู้รับเงินและกรอกข้อมูล", Color.Gray, headerStyle);
            AlertAccountNameEwithdraw_phone.Children.Add(lbDetailAlertAccountName3Ewithdraw_phone);
            lbDetailAlertAccountName4Ewithdraw_phone = CreateAlertLabel("อีกครั้ง หากท่านมีการเปลี่ยนแปลงชื่อ-นามสกุล", Color.Gray, headerStyle);
            AlertAccountNameEwithdraw_phone.Children.Add(lbDetailAlertAccountName4Ewithdraw_phone);
            var withdrawPhoneChangeRow = CreateLinkRow(true);
            lbDetailAlertAccountName5Ewithdraw_phone = CreateAlertLabel("กรุณาทำรายการ", Color.Gray, headerStyle);
            withdrawPhoneChangeRow.Children.Add(lbDetailAlertAccountName5Ewithdraw_phone);
            lbDetailAlertAccountName4444Ewithdraw_phone = CreateAlertLabel("ขอเปลี่ยนแปลงข้อมูลผู้เอาประกัน", Color.Gray, headerStyle);
            withdrawPhoneChangeRow.Children.Add(CreateChangeDataLink(lbDetailAlertAccountName4444Ewithdraw_phone));
            AlertAccountNameEwithdraw_phone.Children.Add(withdrawPhoneChangeRow);
            var withdrawPhoneCallRow = CreateLinkRow(false);
            lbDetailAlertAccountName7Ewithdraw_phone = CreateAlertLabel("หรือติดต่อ Call center", Color.Gray, headerStyle);
            withdrawPhoneCallRow.Children.Add(lbDetailAlertAccountName7Ewithdraw_phone);
            lbDetailAlertAccountName8Ewithdraw_phone = CreateAlertLabel(CallCenterNumberText, linkColor, headerStyle);
            withdrawPhoneCallRow.Children.Add(CreateCallLink(lbDetailAlertAccountName8Ewithdraw_phone));
            AlertAccountNameEwithdraw_phone.Children.Add(withdrawPhoneCallRow);
            contentGrid.Children.Add(AlertAccountNameEwithdraw_phone);

            // Deposit withdrawal, tablet
            AlertAccountNameEwithdraw_ipad = CreateAlertSection();
            AlertAccountNameEwithdraw_ipad.Children.Add(CreateAlertLabel("เงื่อนไขการถอนเงินฝากผ่านช่องทางอิเล็กทรอนิกส์ บัญชีผู้รับเงินต้องเป็นชื่อเดียวกัน", Color.Gray, headerStyle));
            AlertAccountNameEwithdraw_ipad.Children.Add(CreateAlertLabel("กับชื่อผู้เอาประกันภัยเท่านั้น กรุณาตรวจสอบชื่อบัญชีผู้รับเงินและกรอกข้อมูลอีกครั้ง", Color.Gray, headerStyle));
            lbDetailAlertAccountName4Ewithdraw_ipad = CreateAlertLabel("หากท่านมีการเปลี่ยนแปลงชื่อ-นามสกุล กรุณาทำรายการ", Color.Gray, headerStyle);
            AlertAccountNameEwithdraw_ipad.Children.Add(lbDetailAlertAccountName4Ewithdraw_ipad);
            var withdrawIpadRow = CreateLinkRow(true);
            lbDetailAlertAccountName4444Ewithdraw_ipad = CreateAlertLabel("ขอเปลี่ยนแปลงข้อมูลผู้เอาประกัน", Color.Gray, headerStyle);
            withdrawIpadRow.Children.Add(CreateChangeDataLink(lbDetailAlertAccountName4444Ewithdraw_ipad));
            lbDetailAlertAccountName7Ewithdraw_ipad = CreateAlertLabel("หรือติดต่อ Call center", Color.Gray, headerStyle);
            withdrawIpadRow.Children.Add(lbDetailAlertAccountName7Ewithdraw_ipad);
            lbDetailAlertAccountName8Ewithdraw_ipad = CreateAlertLabel(CallCenterNumberText, linkColor, headerStyle);
            withdrawIpadRow.Children.Add(CreateCallLink(lbDetailAlertAccountName8Ewithdraw_ipad));
            AlertAccountNameEwithdraw_ipad.Children.Add(withdrawIpadRow);
            contentGrid.Children.Add(AlertAccountNameEwithdraw_ipad);

            // Privilege alert
            AlertPrivilege = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Spacing = 20,
                IsVisible = false
            };
            Grid.SetRow(AlertPrivilege, 1);
            Grid.SetColumn(AlertPrivilege, 0);
            lbDetailAlertPrivilege = CreateAlertLabel(null, Color.Gray, headerStyle);
            AlertPrivilege.Children.Add(lbDetailAlertPrivilege);
            contentGrid.Children.Add(AlertPrivilege);

            // Close button
            var submitStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 90
            };
            Grid.SetRow(submitStack, 2);
            Grid.SetColumn(submitStack, 0);
            var closeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            closeTap.Tapped += Closed_Tapped;
            submitStack.GestureRecognizers.Add(closeTap);
            lbSubmitAlert = CreateAlertLabel(null, linkColor, headerStyle);
            lbSubmitAlert.VerticalOptions = LayoutOptions.End;
            lbSubmitAlert.HorizontalOptions = LayoutOptions.End;
            Grid.SetRow(lbSubmitAlert, 5);
            Grid.SetColumn(lbSubmitAlert, 0);
            submitStack.Children.Add(lbSubmitAlert);
            contentGrid.Children.Add(submitStack);

            FramePopup.Content = contentGrid;
            rootGrid.Children.Add(FramePopup);
            Content = rootGrid;
        }

        private static double IdiomFontSize(double size)
        {
            // Phone and tablet get the same value, so on those idioms the result is just size.
            return new OnIdiom<double> { Phone = size, Tablet = size };
        }

        private static Label CreateAlertLabel(string text, Color textColor, Style style)
        {
            return new Label
            {
                Text = text,
                TextColor = textColor,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Style = style,
                FontSize = IdiomFontSize(20)
            };
        }

        private static StackLayout CreateAlertSection()
        {
            var section = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // Every section lands in the body row's single cell, so it overlaps the others there.
            Grid.SetRow(section, 1);
            Grid.SetColumn(section, 0);
            return section;
        }

        private static StackLayout CreateLinkRow(bool withNegativeMargin)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // Negative side margins let the row extend 5 units past its parent on each side.
            if (withNegativeMargin)
                row.Margin = new Thickness(-5, 0, -5, 0);
            return row;
        }

        private StackLayout CreateChangeDataLink(Label label)
        {
            var link = new StackLayout { Orientation = StackOrientation.Vertical };
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += eService_Tapped;
            link.GestureRecognizers.Add(tap);
            link.Children.Add(label);
            // A one-unit gray line pulled 8 units up under the label serves as an underline.
            link.Children.Add(new BoxView
            {
                BackgroundColor = Color.Gray,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, -8, 0, 0)
            });
            return link;
        }

        private StackLayout CreateCallLink(Label label)
        {
            var link = new StackLayout();
            var tap = new TapGestureRecognizer();
            tap.Tapped += BtnCallPhone_Clicked;
            link.GestureRecognizers.Add(tap);
            link.Children.Add(label);
            return link;
        }
    }
}
