/*
 * Declares one static boolean field on the partial InsurancePaydayloan page class, kept apart from
 * its other members.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using ZXing.Net.Mobile.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePaydayloan : ContentPage
    {
        /// <summary>
        /// Because it is static, every instance of this page shares one value, which starts as
        /// true.
        /// </summary>
        private static bool FlagClick = true; //เช็ค controll ระหว่าง servic กำหนดปุ่มก่อนยิง
    }
}
