/*
 * Keeps the page's total label in step with Entry1: each text change is checked as a whole number,
 * then the total is recomputed from sumAmount plus the entry when PAY_OPTION is unset, or from
 * sumAmount alone otherwise.
 */
using CustomerApp.Model;
using Newtonsoft.Json;
using RestSharp;
using System.Security.Cryptography;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Plugin.FirebasePushNotification;

namespace CustomerApp.Views.CustomerProfile
{
    public partial class InsurancePayment : ContentPage
    {
        private void SumAllPay()
        {
            try
            {
                // The entry only counts when PAY_OPTION is unset; when AMOUNT_TYPE isn't "ADH" and
                // payATU is false, the label keeps its text.
                if((AMOUNT_TYPE == "ADH" || payATU) && bankData.PAY_OPTION == null)
                {
                    if (Entry1.Text != "0")
                    {
                        var sum = (double.Parse(Entry1.Text) + double.Parse(sumAmount.ToString()));
                        // For example, 1200 typed with a sumAmount of 350.5 shows "1,550.5".
                        LbSumAll.Text = sum.ToString("#,##0.##");
                    }
                    else
                    {
                        var sum = (double.Parse(sumAmount.ToString()));
                        LbSumAll.Text = sum.ToString("#,##0.##");
                    }
                }
                else if (AMOUNT_TYPE == "ADH" || payATU)
                {
                    var sum = (double.Parse(sumAmount.ToString()));
                    LbSumAll.Text = sum.ToString("#,##0.##");
                }
            }
            catch
            {
                // A parse failure, such as empty entry text, falls back to sumAmount alone.
                var sum = (double.Parse(sumAmount.ToString()));
                LbSumAll.Text = sum.ToString("#,##0.##");
            }
        }
        private void Entry1_TextChanged(object sender, TextChangedEventArgs e)
        {
            var isPass = true;
            try
            {
                if (e.NewTextValue != "0")
                {
                    // Non-integer text, including an empty field, is rejected by restoring the
                    // previous text.
                    if (!int.TryParse(e.NewTextValue, out _))
                    {
                        Entry1.Text = e.OldTextValue;
                    }
                }
            }
            catch
            {
                Entry1.Text = "0";
            }

            if (isPass) SumAllPay();
        }
    }
}
