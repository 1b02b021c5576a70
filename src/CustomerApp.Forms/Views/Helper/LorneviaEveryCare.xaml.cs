/*
 * Builds a menu page whose constructor wires seven tap recognizers, each shared by a label and an
 * image (lb1/img1 through lb7/img7), so tapping either element of a pair runs the same command.
 * Six commands open a fixed web address in the in-app browser, and the seventh goes through
 * FunctionLogin with the key "Privilege" instead. After its awaited navigation step, every command
 * records the click twice: once as an EventTrackingModel passed to publicClassApi, and once as an
 * analytics event sent through the IEventTracker resolved in the constructor. The tracker is
 * resolved before any command is created, so it is set by the time a tap can run.
 */
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.Utilitys;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LorneviaEveryCare : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and read by all seven tap commands each time one of
        /// them runs.
        /// </summary>
        IEventTracker eventTracker;
        bool FlagClick = true;
        public LorneviaEveryCare()
        {
            InitializeComponent();
            // Keeps page content inside the iOS safe area; this platform-specific setting only
            // applies on iOS.
            On<iOS>().SetUseSafeArea(true);

            // The current TabMenuModel is passed in, and the field is replaced with the value that
            // comes back. The name string and this page tell the shared menu code which page is
            // calling.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "LorneviaEveryCare", this, true, false, true);

            // Runs before the recognizers below are created, because their commands read this
            // field when tapped.
            eventTracker = DependencyService.Get<IEventTracker>();

            //1. ตรวจสุขภาพประจาปี
            TapGestureRecognizer imgHealth = new TapGestureRecognizer();
            // Every command follows the same order: await the navigation, build an
            // EventTrackingModel with a per-item event name and pass it on, then send an analytics
            // event named happy_life_club with a per-item click label and lornevia_everycare as
            // the second parameter.
            imgHealth.Command = new Command(
            async () =>
            {
                // Both tracking calls below run only after this awaited call returns. If it
                // throws, neither of them runs for that tap.
                await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareBefore#checkup"));
               

               //Event tacking
               EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-checkup";
                // The result of this call isn't awaited, so the analytics send below starts
                // without waiting for this request to finish.
                publicClassApi.EventTrackingApiAsync(myEvent);


                // The label text is built from the menu prefix plus the item's title, so each item
                // reports a distinct click.
                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-ตรวจสุขภาพประจาปี", "lornevia_everycare"));
            });
            // Adding the same recognizer to both the label and the image makes the pair act as a
            // single tap target.
            lb1.GestureRecognizers.Add(imgHealth);
            img1.GestureRecognizers.Add(imgHealth);

            //2. กลับบ้านไว-ไม่ต้องรอเคลม
            TapGestureRecognizer imgClaim = new TapGestureRecognizer();
            imgClaim.Command = new Command(
            async () =>
            {
                await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareSpecial#homeearly"));


                //Event tacking
                EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-homeearly";
                publicClassApi.EventTrackingApiAsync(myEvent);


                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-กลับบ้านไว-ไม่ต้องรอเคลม", "lornevia_everycare"));
            });
            lb2.GestureRecognizers.Add(imgClaim);
            img2.GestureRecognizers.Add(imgClaim);

            //3. ศูนย์บริบริการข้อมูลสุขภาพ
            TapGestureRecognizer Healthpartner = new TapGestureRecognizer();
            Healthpartner.Command = new Command(
            async () =>
            {
                await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareSpecial#healthpartner"));

                //Event tacking
                EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-healthpartner";
                publicClassApi.EventTrackingApiAsync(myEvent);


                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-ศูนย์บริการข้อมูลสุขภาพ", "lornevia_everycare"));
            });
            lb3.GestureRecognizers.Add(Healthpartner);
            img3.GestureRecognizers.Add(Healthpartner);
            
            //4. บริการประเมินความคุ้มครองก่อนการผ่าตัด
            TapGestureRecognizer preauthor = new TapGestureRecognizer();
            preauthor.Command = new Command(
            async () =>
            {
                await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareSpecial#preauthor"));

                //Event tacking
                EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-preauthor";
                publicClassApi.EventTrackingApiAsync(myEvent);


                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-บริการประเมินความคุ้มครองก่อนการผ่าตัด", "lornevia_everycare"));

            });
            lb4.GestureRecognizers.Add(preauthor);
            img4.GestureRecognizers.Add(preauthor);

            //5. บริการพบแพทย์ออนไลน์
            TapGestureRecognizer telemedicine = new TapGestureRecognizer();
            telemedicine.Command = new Command(
            async () =>
            {
                await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareSpecial#telemedicine"));

                //Event tacking
                EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-telemedicine";
                publicClassApi.EventTrackingApiAsync(myEvent);


                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-บริการพบแพทย์ออนไลน์", "lornevia_everycare"));
            });            
            lb5.GestureRecognizers.Add(telemedicine);
            img5.GestureRecognizers.Add(telemedicine);

            //6. บริการข้อมูลสถานพยาบาลดูแลผู้ป่วยยามพักฟื้น
            TapGestureRecognizer nursingCare = new TapGestureRecognizer();
            nursingCare.Command = new Command(
            async () =>
            {
                // Unlike the other five links, this address uses its own path rather than a #
                // anchor on a shared page.
                await Utility.OpenInAppBrowser(new Uri("https://www.insurer.example/HappyLifeClub/th/EveryCare/EveryCareAfter/NursingCare"));

                //Event tacking
                EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-nursingcare";
                publicClassApi.EventTrackingApiAsync(myEvent);


                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-บริการข้อมูลสถานพยาบาลดูแลผู้ป่วยยามพักฟื้น", "lornevia_everycare"));
            });
            lb6.GestureRecognizers.Add(nursingCare);
            img6.GestureRecognizers.Add(nursingCare);

            //7. สิทธิพิเศษและส่วนลดต่างๆ
            TapGestureRecognizer Privilege = new TapGestureRecognizer();
            Privilege.Command = new Command(
            async () =>
            {
                // The seventh item doesn't open a web page. It hands off to FunctionLogin with the
                // "Privilege" key, and tracking follows only once that awaited call returns.
                FunctionLogin function = new FunctionLogin();
                await function.ShowNavigationLoginAsync(Navigation, "Privilege");

                //Event tacking
                EventTrackingModel myEvent = new EventTrackingModel();
                myEvent.Event = "Innovation-everycare-privilege";
                publicClassApi.EventTrackingApiAsync(myEvent);


                eventTracker.SendEvent(
                "happy_life_club",
                Utility.SetFirebaseAnalyticParam("click-lornevia_everycare_menu-สิทธิพิเศษและส่วนลดต่างๆ", "lornevia_everycare"));
            });
            // Any new menu item needs its own recognizer, event name and analytics label, and both
            // its label and its image must be registered like this pair.
            lb7.GestureRecognizers.Add(Privilege);
            img7.GestureRecognizers.Add(Privilege);

        }


    }
}
