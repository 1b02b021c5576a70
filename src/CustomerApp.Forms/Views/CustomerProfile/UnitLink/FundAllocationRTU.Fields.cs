/*
 * Holds static fund records, a fund string list, a modal reference and a click flag, so all
 * instances of this page share them.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using CustomerApp.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class FundAllocationRTU : ContentPage
    {
        #region PARAMETERS

        private static List<FundDataModel> FundData = new List<FundDataModel>(); // ข้อมูลกองทุนทั้งหมด
        private static List<string> fundList = new List<string>();
        private static ModalIn ModalInfo;

        #region Attrs
        /// <summary>
        /// Starts true when the type loads and keeps its value across page instances.
        /// </summary>
        private static bool FlagClick = true;
        #endregion

        #endregion      
    }
}
