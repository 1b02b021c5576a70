// Missing page that FundAllocationRP opens: lists the funds whose code or name holds the searched text; the one picked
// is handed back in the setting FundTemp as "code;name;percent;type id;min unit;min switch;min add;min fund;type;fact sheet;sheet type;rp flag".
using System;
using System.Linq;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Plugin.Settings;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public partial class PopupFundList : PopupPage
    {
        readonly string rpFlag;

        public PopupFundList(string search, string policyId, bool isRP, string ilFund, string postpointdesc, string expStr, bool isNew)
        {
            InitializeComponent();
            rpFlag = isRP ? "Y" : "N";
            CrossSettings.Current.AddOrUpdateValue(SettingKey.FundTemp, ";;;;;;;;;;;");
            Load(search);
        }

        async void Load(string search)
        {
            var funds = await publicClassApi.UL_GetFund_API();
            LvFund.ItemsSource = funds.Where(f => (f.FUND_CODE + " " + f.FUND_TITLE).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        async void LvFund_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is UL_Fund_Change f)) return;
            CrossSettings.Current.AddOrUpdateValue(SettingKey.FundTemp, string.Join(";", f.FUND_CODE, f.FUND_TITLE, f.PROPORTION, f.FUND_TYPE, f.MINIMUM_UNIT,
                f.MINIMUM_SW, f.MINIMUM_ADD, f.MINIMUM_FUNd, f.FUND_TYPE, f.FUND_SHEET, f.FUND_SHEET_TYPE, rpFlag));
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        async void Close_Clicked(object sender, EventArgs e) => await PopupNavigation.Instance.RemovePageAsync(this);
    }
}
