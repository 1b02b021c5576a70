#pragma warning disable 1591

using System;
using CustomerApp.Controls;
using CustomerApp.Model;
using Xamarin.Forms;

namespace CustomerApp.Views {

    public partial class PageSetting : ContentPage {

        private static readonly Color MenuTextColor = Color.FromRgb(0, 87, 168);
        private static readonly Color AccentColor = Color.FromRgb(2, 196, 250);
        private static readonly Color DividerColor = Color.FromRgb(220, 220, 220);
        private static readonly Color PageBackgroundColor = Color.FromRgb(242, 242, 242);

        private void InitializeComponent() {
            var labelStyle = (Style)Application.Current.Resources["labelStyle"];

            TabMenuModel = new MainMenuModel();

            Title = "ตั้งค่า";
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = PageBackgroundColor;
            ControlTemplate = (ControlTemplate)Application.Current.Resources["MainPageTemplate"];
            BindingContext = TabMenuModel;

            var root = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

            hasLog = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 10,
                BackgroundColor = Color.White,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            gridMain = new Grid {
                RowSpacing = 10,
                ColumnSpacing = 10,
                Padding = new Thickness(30, 8, 15, 8)
            };
            imageSize = new ColumnDefinition { Width = GridLength.Auto };
            gridMain.ColumnDefinitions.Add(imageSize);
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            imgProfile = new Image {
                Source = "ProfileN",
                HeightRequest = 80,
                WidthRequest = 80
            };
            Grid.SetColumn(imgProfile, 0);
            Grid.SetRow(imgProfile, 0);
            gridMain.Children.Add(imgProfile);

            var userInfo = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(userInfo, 1);
            Grid.SetRow(userInfo, 0);
            Grid.SetRowSpan(userInfo, 2);

            lbNameUser = new Label {
                Margin = new Thickness(0, 15, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                Style = labelStyle,
                TextColor = MenuTextColor,
                FontSize = 24
            };
            userInfo.Children.Add(lbNameUser);

            LogOutClick1 = new GridRadius {
                Margin = new Thickness(0, 5, 0, 0),
                WidthRequest = 125,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.Transparent
            };
            LogOutClick1.SetValue(GridRadius.BorderColorProperty, AccentColor);
            LogOutClick1.SetValue(GridRadius.BorderWidthProperty, 2);
            LogOutClick1.SetValue(GridRadius.RoundedCornerRadiusProperty, 8d);

            var logOutBackground1 = new StackLayout {
                BackgroundColor = AccentColor,
                Padding = new Thickness(15, 8, 15, 8)
            };
            var logOutContent1 = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            logOutContent1.Children.Add(new Label {
                Text = "ออกจากระบบ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = labelStyle
            });
            logOutBackground1.Children.Add(logOutContent1);
            LogOutClick1.Children.Add(logOutBackground1);
            userInfo.Children.Add(LogOutClick1);

            gridMain.Children.Add(userInfo);
            hasLog.Children.Add(gridMain);
            hasLog.Children.Add(CreateDivider());

            var rowMargin = new Thickness(15, 0, 15, 0);

            BtnCreateNewPin = CreateMenuRow("เปลี่ยนรหัส PIN", rowMargin, labelStyle, true, null);
            hasLog.Children.Add(BtnCreateNewPin);
            hasLog.Children.Add(CreateDivider());

            stStk = CreateMenuRow("การแจ้งเตือน Push Notification", rowMargin, labelStyle, false, null);
            hasLog.Children.Add(stStk);
            hasLog.Children.Add(CreateDivider());

            stStkBio = CreateMenuRow("เปิดใช้งานระบบสแกนลายนิ้วมือ/ใบหน้า", rowMargin, labelStyle, false, null);
            hasLog.Children.Add(stStkBio);
            hasLog.Children.Add(CreateDivider());

            hasLog.Children.Add(CreateMenuRow("ข้อตกลงและเงื่อนไขการใช้บริการ", rowMargin, labelStyle, true, Terms_Tapped));
            hasLog.Children.Add(CreateDivider());

            hasLog.Children.Add(CreateMenuRow("นโยบายคุ้มครองข้อมูลส่วนบุคคล", rowMargin, labelStyle, true, Privacy_Tapped));
            hasLog.Children.Add(CreateDivider());

            hasLog.Children.Add(CreateMenuRow("การจัดการความเป็นส่วนตัว", rowMargin, labelStyle, true, Consent_Tapped));
            hasLog.Children.Add(CreateDivider());

            hasLog.Children.Add(CreateMenuRow("แนะนำการใช้งาน", rowMargin, labelStyle, true, Tutorial_Tapped));
            hasLog.Children.Add(CreateDivider());

            hasLog.Children.Add(CreateMenuRow("ลบบัญชีผู้ใช้", rowMargin, labelStyle, true, RemoveAccount_Tapped));
            hasLog.Children.Add(CreateDivider());

            var versionRow1 = CreateMenuRow("Version", rowMargin, labelStyle, false, null);
            lbVersion1 = CreateVersionLabel(labelStyle);
            versionRow1.Children.Add(lbVersion1);
            hasLog.Children.Add(versionRow1);
            hasLog.Children.Add(CreateDivider());

            root.Children.Add(hasLog);

            notHasLog = new StackLayout {
                Padding = new Thickness(15),
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            notHasLog.Children.Add(new Label {
                Text = "เปลี่ยนผู้ใช้งาน หรือ Signoff",
                Style = labelStyle
            });

            LogOutClick2 = new GridRadius {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            LogOutClick2.SetValue(GridRadius.BorderColorProperty, MenuTextColor);
            LogOutClick2.SetValue(GridRadius.BorderWidthProperty, 2);
            LogOutClick2.SetValue(GridRadius.RoundedCornerRadiusProperty, 8d);

            var logOutBackground2 = new StackLayout {
                BackgroundColor = MenuTextColor,
                Padding = new Thickness(15, 8, 15, 8)
            };
            var logOutContent2 = new StackLayout {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            logOutContent2.Children.Add(new Label {
                Text = "เปลี่ยนผู้ใช้งาน หรือ Signoff",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = labelStyle
            });
            logOutBackground2.Children.Add(logOutContent2);
            LogOutClick2.Children.Add(logOutBackground2);
            notHasLog.Children.Add(LogOutClick2);
            notHasLog.Children.Add(CreateDivider());

            var noMargin = new Thickness(0, 0, 0, 0);

            notHasLog.Children.Add(CreateMenuRow("ข้อตกลงและเงื่อนไขการใช้บริการ", noMargin, labelStyle, true, Terms_Tapped));
            notHasLog.Children.Add(CreateDivider());

            notHasLog.Children.Add(CreateMenuRow("นโยบายคุ้มครองข้อมูลส่วนบุคคล", noMargin, labelStyle, true, Privacy_Tapped));
            notHasLog.Children.Add(CreateDivider());

            notHasLog.Children.Add(CreateMenuRow("แนะนำการใช้งาน", noMargin, labelStyle, true, Tutorial_Tapped));
            notHasLog.Children.Add(CreateDivider());

            var versionRow2 = CreateMenuRow("Version", noMargin, labelStyle, false, null);
            lbVersion2 = CreateVersionLabel(labelStyle);
            versionRow2.Children.Add(lbVersion2);
            notHasLog.Children.Add(versionRow2);
            notHasLog.Children.Add(CreateDivider());

            root.Children.Add(notHasLog);

            Content = root;
        }

        private static BoxView CreateDivider() {
            return new BoxView {
                BackgroundColor = DividerColor,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };
        }

        private static StackLayout CreateMenuRow(string text, Thickness margin, Style labelStyle, bool hasArrow, EventHandler tapped) {
            var row = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = margin,
                HeightRequest = 40
            };
            if (tapped != null) {
                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                row.GestureRecognizers.Add(tap);
            }
            row.Children.Add(new Label {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = labelStyle,
                TextColor = MenuTextColor
            });
            if (hasArrow) {
                row.Children.Add(new Image {
                    Source = "ArrowBlue",
                    HeightRequest = 15,
                    WidthRequest = 15,
                    Rotation = 270,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                });
            }
            return row;
        }

        private static Label CreateVersionLabel(Style labelStyle) {
            return new Label {
                Text = "",
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = labelStyle
            };
        }
    }
}
#pragma warning restore 1591
