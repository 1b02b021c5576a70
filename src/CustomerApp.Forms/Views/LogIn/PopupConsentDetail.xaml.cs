/*
 * Shows a consent-detail popup whose body text is picked by a string code given to the
 * constructor. The popup closes itself when the close button is tapped or when the background is
 * tapped.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    public partial class PopupConsentDetail : PopupPage
    {
        public PopupConsentDetail(string Type)
        {
            InitializeComponent();
            // Only the exact string "1" selects the first consent text. Any other value, null
            // included, gets the second text.
            if (Type == "1")
            {
                DetailTxt.Text = "          ข้าพเจ้าในฐานะผู้สมัครสมาชิก Happy Life Club ตกลงยินยอมให้ บริษัท ตัวอย่าง (“บริษัท”) เก็บรวบรวม ใช้ หรือเปิดเผยข้อมูลส่วนบุคคลของข้าพเจ้า ให้แก่องค์กรหน่วยงาน และ/หรือ บุคคลภายนอก เพื่อนำเสนอสิทธิประโยชน์ต่าง ๆ เช่น แนะนำร้านค้าและส่วนลด กิจกรรมที่น่าสนใจให้แก่ข้าพเจ้า รวมถึงการวิเคราะห์ข้อมูลสำหรับกิจกรรมทางการตลาด";
            }
            else
            {
                DetailTxt.Text = "          ข้าพเจ้าในฐานะผู้สมัครสมาชิก Happy Life Club ตกลงยินยอมให้ บริษัท ตัวอย่าง (“บริษัท”) เก็บรวบรวม ใช้ หรือเปิดเผยข้อมูลส่วนบุคคลของข้าพเจ้า ให้แก่องค์กรหน่วยงาน และ/หรือ บุคคลภายนอก เพื่อนำเสนอผลิตภัณฑ์ประกันชีวิตและผลิตภัณฑ์ทางการเงินให้แก่ข้าพเจ้า";
            }



        }


        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// The popup pops itself here. Returning false keeps the base class from handling the close
        /// on its own.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            // Return false if you want to disable Close popup page for background clicking
            CloseAllPopup();
            return false;
        }

        private async void CloseAllPopup()
        {
            await Navigation.PopPopupAsync();
        }
    }
}
