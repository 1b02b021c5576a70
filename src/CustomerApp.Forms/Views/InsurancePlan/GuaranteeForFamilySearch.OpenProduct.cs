/*
 * Builds a tap action that opens a product's URL externally, guarded by the page's shared
 * FlagClick flag.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class GuaranteeForFamilySearch : ContentPage
    {
        private Action CreateOpenProductAction(ProductRecommendationModel item)
        {
            return async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    // An unparsable item.URL makes the Uri constructor throw, leaving FlagClick
                    // false.
                    Device.OpenUri(new Uri(item.URL));
                    FlagClick = true;
                }
            };
        }
    }
}
