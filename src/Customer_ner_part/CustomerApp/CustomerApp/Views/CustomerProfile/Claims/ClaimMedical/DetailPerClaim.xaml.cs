/*
 * A Xamarin.Forms page whose constructor loads its compiled XAML layout, then sets margins and
 * padding from shared Configs values on four blocks and their inner grids. It also nests a small
 * holder class of string properties for a benefit record.
 */
using CustomerApp.Controls;
using CustomerApp.ModelView.CustomerProfile.Claims;
using CustomerApp.Service;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class DetailPerClaim : ContentPage
    {
        public DetailPerClaim()
        {
            // This must run first, because Block1 to Block4 and the grids are created from the
            // XAML here and are null before it.
            InitializeComponent();

            Block1.Margin = new Thickness(Configs.MarginBlockSide, Configs.MarginBlock, Configs.MarginBlockSide, 0);
            Block2.Margin = new Thickness(Configs.MarginBlockSide, Configs.MarginBlock, Configs.MarginBlockSide, 0);
            Block3.Margin = new Thickness(Configs.MarginBlockSide, Configs.MarginBlock, Configs.MarginBlockSide, 0);
            // Only Block4 gets a bottom margin; the others use 0, so gaps between blocks come from
            // top margins alone.
            Block4.Margin = new Thickness(Configs.MarginBlockSide, Configs.MarginBlock, Configs.MarginBlockSide, Configs.MarginBlock);

            // The top value is reused for the bottom, so each grid is padded evenly above and
            // below.
            GdMainData.Padding = new Thickness(Configs.PaddingBlockInSide, Configs.PaddingBlockInTop, Configs.PaddingBlockInSide, Configs.PaddingBlockInTop);
            GdBlock2.Padding = new Thickness(Configs.PaddingBlockInSide, Configs.PaddingBlockInTop, Configs.PaddingBlockInSide, Configs.PaddingBlockInTop);
            GdBlock3.Padding = new Thickness(Configs.PaddingBlockInSide, Configs.PaddingBlockInTop, Configs.PaddingBlockInSide, Configs.PaddingBlockInTop);
            GdBlock4.Padding = new Thickness(Configs.PaddingBlockInSide, Configs.PaddingBlockInTop, Configs.PaddingBlockInSide, Configs.PaddingBlockInTop);
        }

        /// <summary>
        /// Each property, amounts included, is a string, so any arithmetic must parse it first.
        /// </summary>
        private class BenefitDetail
        {
            public string clmDocNo { set; get; }
            public string policyNumber { set; get; }
            public string certNumber { set; get; }
            public string benefitCode { set; get; }
            public string benefitName { set; get; }
            public string claimAmounts { set; get; }
            public string payAmounts { set; get; }
        }
    }
}
