/*
 * Builds a claim FAQ page in code: a fixed list of question and answer pairs becomes a series of
 * collapsible blocks, followed by a banner image and a contact section whose blue phone label
 * starts a call. Each block's question row shows or hides its answer on tap and reports every tap
 * to the event tracker resolved in the constructor. The lifecycle overrides set the analytics
 * screen name, run open and close animations against the top of the navigation stack, and show a
 * connection popup when offline. The call handler checks phone permission on Android only and
 * dials through a platform dialer service.
 */
using CustomerApp.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Windows.Input;
using CustomerApp.Utilitys;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionClaim : ContentPage
    {
        bool FlagClick = true;
        List<QuestionClaimModel> DataQuestionClaim;
        /// <summary>
        /// Phone permission result kept between taps; it starts true and is only reassigned on
        /// Android, so on other platforms the handler always goes on to the dialer.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Resolved once in the constructor and read by OnAppearing and by every question tap
        /// handler, so it has to be set before either of those runs.
        /// </summary>
        IEventTracker eventTracker;

        public QuestionClaim()
        {
            // Must run first, because MainStack is declared in the XAML and is used below.
            InitializeComponent();

			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // Rebuilds the shared tab menu model for this page, identified by "QuestionClaim", and
            // the next line hides it.
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "QuestionClaim", this);
            TabMenuModel.Showmenu = false;
            eventTracker = DependencyService.Get<IEventTracker>();
            // The order of this list is the display order, because the loop below appends one
            // block per entry in turn.
            DataQuestionClaim = new List<QuestionClaimModel>
            {
               new QuestionClaimModel{ Question = "ถ้าจะส่งเคลม จะรู้ได้อย่างไรว่าเตรียมเอกสารอะไรบ้าง"
                , Answer = "พี่บี ขอแนะนำว่าให้เข้าไปดูในเมนูผลประโยชน์ตามกรมธรรม์ ว่ามีผลประโยชน์ใดบ้าง และเลือกเตรียมเอกสารสัญญาที่ลูกค้ามี สามารถศึกษารายละเอียดได้จากดาวน์โหลดแบบฟอร์ม 'เอกสารเรียกร้องสินไหมทดแทน' นะครับ หากมีข้อสงสัยอื่นๆสามารถสอบถามมาที่ ศูนย์ Call center 24 ชั่วโมง โทร. 02-000-0000 ได้เลยนะครับ" },

                new QuestionClaimModel { Question = "เราจะรู้ได้อย่างไรว่าเอกสารเคลมถึงบริษัทแล้วและจะรู้ผลการเคลมเมื่อไหร่"
                , Answer = "โดยปกติหากเจ้าหน้าที่บริษัทได้รับเอกสารเคลมครบถ้วนสมบูรณ์แล้ว จะสามารถดำเนินการพิจารณาอย่างเร็วที่สุดภายใน 2 วันทำการหากเอกสารไม่ครบถ้วนสมบูรณ์จะมีการติดต่อกลับไปหาลูกค้า ทั้งเป็นจดหมายแจ้งล่าช้าหรือทางโทรศัพท์นะครับ" },

                new QuestionClaimModel { Question = "การเคลมแต่ละครั้งได้รับความคุ้มครองเท่าไหร่"
                , Answer = "สำหรับลูกค้าที่มีกรมธรรม์ที่ได้รับสิทธิ์ค่าชดเชยต่างๆ พี่บีแนะนำให้ดูผลประโยชน์ตามกรมธรรม์ได้จากเมนูผลประโยชน์ตามกรมธรรม์ ซึ่งจะแสดงรายละเอียดผลประโยชน์แยกตามกรมธรรม์ และรวมผลประโยชน์ทั้งหมดครับ" },

                new QuestionClaimModel { Question = "เกิดอุบัติเหตุ แต่รักษาแบบผู้ป่วยนอก จะเบิกค่ารักษาหรือค่าชดเชยอะไรได้บ้าง"
                , Answer = "พี่บีขอแยกเป็น 2 กรณีครับ แบบที่ 1 ใช้สิทธิ์แบบไม่ต้องสำรองจ่าย สามารถตรวจสอบโรงพยาบาลคู่สัญญาที่ให้บริการแฟกซ์เคลม (Fax Claim) ได้จากเมนูโรงพยาบาลคู่สัญญา และดูหัวข้อแฟกซ์เคลม โดยแจ้งความประสงค์กับเจ้าหน้าที่ของโรงพยาบาลก่อน เพื่อทำการเช็คสิทธิ์ โรงพยาบาลจะดำเนินตามขั้นตอนของทางโรงพยาบาล เมื่อถึงวันกลับบ้านทางโรงพยาบาลจะแจ้งจำนวนเงินที่ได้รับความคุ้มครอง ซึ่งลูกค้าจะชำระเงินเพียงส่วนเกินความคุ้มครองเท่านั้นครับ แบบที่ 2 หากไม่ใช่โรงพยาบาลคู่สัญญา หรือต้องสำรองจ่าย กรุณาให้คุณหมอเขียนข้อมูลรายละเอียดการรักษาที่ใบเรียกร้องค่ารักษาพยาบาลรายวัน และการประกันภัยสุขภาพหรือการประสบอุบัติเหตุ (สามารถดาวน์โหลดได้จากแอพลิเคชั่นนี้)" },

                new QuestionClaimModel { Question = "เมื่อเกิดอุบัติเหตุและรักษาพยาบาลผู้ป่วยนอก (OPD) จะเบิกค่ารักษาหรือค่าชดเชยได้อย่างไร"
                , Answer = "กรุณาเตรียมเอกสารใบเรียกร้องค่ารักษาพยาบาลรายวัน และการประกันภัยสุขภาพหรือการประสบอุบัติเหตุ ให้คุณหมอเขียนข้อมูลรายละเอียดการรักษาพร้อมแนบใบเสร็จรับเงินฉบับจริง ส่งมาให้กับบริษัทครับ (รายละเอียดอื่นๆ โปรดศึกษาจากเมนู วิธีการ/ข้อเสนอแนะการเคลม) หรือติดต่อตัวแทนประกันชีวิตของท่านเพื่ออำนวยความสะดวก" },

                new QuestionClaimModel { Question = "ทำไมจะต้องมีการขอประวัติการรักษาพยาบาลย้อนหลังก่อนรับทำประกัน"
                , Answer = "เนื่องจากมีเงื่อนไขยกเว้นความคุ้มครองโรคหรืออาการที่ยังรักษาไม่หายขาดก่อนวันที่เริ่มทำประกัน (Pre-existing condition) ดังนั้นก่อนที่เจ้าหน้าที่จะพิจารณาสินไหมใดๆ จึงต้องทราบว่าโรคหรืออาการดังกล่าวไม่ใช่โรคที่เข้าข่ายยกเว้นความคุ้มครองหรือโรคก่อนประกันครับ (ลูกค้าควรศึกษารายละเอียดข้อยกเว้นอื่นๆ ของแต่ละสัญญา ซึ่งระบุในเล่มกรมธรรม์)" },
            };
            // Each pair becomes one self-contained block from CreateDesign, so adding an entry to
            // the list is enough to add a question to the page.
            foreach (var item in DataQuestionClaim)
            {
                MainStack.Children.Add(CreateDesign(item));
            }

            // The banner and contact section are appended after the loop, so they always sit below
            // the last FAQ block.
            var imgBanner = new Image
            {
                Source = ImageSource.FromFile("QAClaimBanner.png"),
                Aspect = Aspect.AspectFit
            };
            MainStack.Children.Add(imgBanner);

            var StackBTN = new StackLayout { Spacing = 0 };

            var nameLabel3 = new Label
            {
                Text = "ถ้าต้องการข้อมูลอื่นๆ เพิ่มเติมยังสามารถติดต่อที่ปรึกษาการเงิน ตัวแทนประกันชีวิต สำนักวานใหญ่หรือสาขาบริษัทตัวอย่าง",
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(15, 10, 10, 0),
            };
            var nameLabel2 = new Label
            {
                Text = "หรือโทรหาเราได้ที่",
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(15, 0, 0, 15),
            };
            var nameLabel1 = new Label
            {
                Text = " 02-000-0000",
                TextColor = Color.FromHex("#0057a8"),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(0, 0, 10, 15),
            };
            // The horizontal row puts the lead-in text and the blue number side by side; only the
            // number label gets the tap gesture below.
            var BTNCall = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
            BTNCall.Children.Add(nameLabel2);
            BTNCall.Children.Add(nameLabel1);
            StackBTN.Children.Add(nameLabel3);
            StackBTN.Children.Add(BTNCall);
            MainStack.Children.Add(StackBTN);


            // Tapping the number runs BtnCallPhone_Clicked, which dials its own digit string
            // rather than reading this label's text.
            var CallGes = new TapGestureRecognizer();
            CallGes.Tapped += BtnCallPhone_Clicked;
            nameLabel1.GestureRecognizers.Add(CallGes);
        }

        async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {
            // A blank translation result stops the handler, and nothing is dialed.
            var tel = PhonewordTranslator.ToNumber("020000000");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                // Only Android awaits a runtime permission check, and its result overwrites the
                // field, so a denial blocks calls until a later check returns true.
                if (Device.RuntimePlatform == Device.Android)
                    permisStatus = await PublicClass.CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);

                if (permisStatus)
                {
                    // The service is null when no platform implementation is registered, and in
                    // that case the call is skipped without any message.
                    var dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }

        void RefreshData()
        {

        }
        protected async override void OnAppearing()
        {
            // The screen name is set before the base call and the animation, so events sent from
            // this page carry "claim_faq".
            eventTracker.SetScreenName("claim_faq");
            base.OnAppearing();
            // The animation runs before the connectivity check, so the page animates in even when
            // it is offline.
            await PublicClass.AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            if (!PublicClass.publicClassApi.CheckConnect())
            {
                // When offline, the popup is pushed and the method returns early, so RefreshData
                // is not reached.
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true); return;
            }
            else
            {
                RefreshData();
            }
        }
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // The guard keeps Count - 1 from indexing an empty stack, which would throw.
            if (Navigation.NavigationStack.Count > 0)
                await PublicClass.AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
        }

        /// <summary>
        /// Returns a vertical stack of three children: the grey question grid, the white-wrapped
        /// answer grid (hidden at first), and a one-pixel grey separator. The tap closure captures
        /// this call's imgArrow, MainGridA and Data, so each block toggles independently of the
        /// others.
        /// </summary>
        private StackLayout CreateDesign(QuestionClaimModel Data)
        {
            int RowNo = 0;
            var MainStack = new StackLayout { Spacing = 0, BackgroundColor = Color.FromHex("#f9f9f9"), Padding = new Thickness(0, 0, 0, 0) };

            var StackStyle = new StackLayout { Spacing = 0, BackgroundColor = Color.FromHex("#f9f9f9") };
            MainStack.Children.Add(StackStyle);

            // Columns are a 50-unit icon column, a star-sized text column and a 40-unit arrow
            // column; the question parts are placed in row 0.
            var MainGridQ = new Grid
            {
                BackgroundColor = Color.FromHex("#f9f9f9"),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection  { 
                new ColumnDefinition{Width = 50},  //0
                    new ColumnDefinition{Width = GridLength.Star},  //1
                    new ColumnDefinition{Width = 40},  //2
                },
                RowDefinitions = new RowDefinitionCollection {
                new RowDefinition{Height = GridLength.Star},  //หัวเรื่อง
                new RowDefinition{Height = GridLength.Star},
                new RowDefinition{Height = 1}},};
            StackStyle.Children.Add(MainGridQ);
            var img = new Image { Source = ImageSource.FromFile("Qicon.png"), Margin = new Thickness(15, 10, 0, 0), HeightRequest = 20, VerticalOptions = LayoutOptions.Start };
            MainGridQ.Children.Add(img, 0, RowNo);
            var title = new Label
            {
                Text = Data.Question,
                TextColor = Color.FromHex("#0057a8"),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(5, 10, 5, 10),
            };
            MainGridQ.Children.Add(title, 1, RowNo);
            var imgArrow = new Image { Source = ImageSource.FromFile("ArrowBlue.png"), WidthRequest = 10, Margin = new Thickness(0, 15, 15, 0), VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            MainGridQ.Children.Add(imgArrow, 2, RowNo);
            RowNo++;

            var StackView = new StackLayout { Spacing = 0, BackgroundColor = Color.White, Margin = new Thickness(0, 0, 0, 0) };
            MainStack.Children.Add(StackView);

            // Starts hidden; only the tap handler below makes it visible.
            var MainGridA = new Grid
            {
                IsVisible = false,
                BackgroundColor = Color.FromHex("#f9f9f9"),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection  { 
                new ColumnDefinition{Width = 50},  //0
                    new ColumnDefinition{Width = GridLength.Star},  //1
                },
                RowDefinitions = new RowDefinitionCollection {
                new RowDefinition{Height = GridLength.Star},
                },
            };
            StackView.Children.Add(MainGridA);
            var img2 = new Image { Source = ImageSource.FromFile("Aicon.png"), Margin = new Thickness(15, 10, 0, 0), HeightRequest = 20, VerticalOptions = LayoutOptions.Start };
            MainGridA.Children.Add(img2, 0, RowNo);
            var titleA = new Label
            {
                Text = Data.Answer,
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                Margin = new Thickness(5, 0, 10, 10),
            };
            MainGridA.Children.Add(titleA, 1, RowNo);

            // The separator is added after the answer stack, so it sits under the answer when
            // expanded and under the question when collapsed.
            var LineH = new BoxView();
            LineH.BackgroundColor = Color.LightGray;
            LineH.HeightRequest = 1;
            LineH.Margin = new Thickness(0, 0, 0, 10);
            MainStack.Children.Add(LineH);

            MainGridQ.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // The arrow's rotation doubles as the expanded state: 0 means collapsed and
                    // 180 means expanded. For example, the first tap turns 0 into 180 and shows
                    // the answer, and a second tap turns it back to 0 and hides it. Any other
                    // rotation value counts as expanded and collapses on the next tap.
                    if (imgArrow.Rotation == 0)
                    {
                        imgArrow.Rotation = 180;
                        MainGridA.IsVisible = true;
                    }
                    else
                    {
                        imgArrow.Rotation = 0;
                        MainGridA.IsVisible = false;
                    }

                    // Sent on every tap, both opening and closing, with a label made of
                    // "click-faq-" followed by the full question text.
                    eventTracker.SendEvent("claim", Utility.SetFirebaseAnalyticParam("click-faq-" + Data.Question, screenName: "claim_faq"));
                })
            });

            //ipad
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets the icons and the arrow are enlarged and the arrow margin is widened.
                // This happens before the block is returned, so the larger sizes are already in
                // place when the block is first shown.
                img.HeightRequest = 35;
                imgArrow.WidthRequest = 28;
                img2.HeightRequest = 35;
                imgArrow.Margin = new Thickness(0, 20, 30, 0);
            }

            return MainStack;
        }
    }
}
