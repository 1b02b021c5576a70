/*
 * Builds the visual tree of a Xamarin.Forms page from its XAML and binds each named element to a
 * field of this partial class, so code elsewhere in the class can reach the controls. The elements
 * are one header block, ten matching per-fund rows, a totals block and a button. A static click
 * flag is also declared here and shared across every instance of the page. The XAML must be loaded
 * before any lookup, because each lookup resolves against the name scope that loading creates.
 */
using CustomerApp.Controls;
using CustomerApp.Model;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CustomerApp.Views.CustomerProfile.UnitLink
{

    public partial class FundAllocationRP : ContentPage
    {
        /// <summary>
        /// Because it is static, one value is shared by every instance of this page and survives
        /// when the page is created again. It starts as true, and nothing in this method reads or
        /// changes it.
        /// </summary>
        private static bool FlagClick = true;

        /// <summary>
        /// Sets each control field from the element with the same x:Name in the loaded XAML. Any
        /// code that uses these fields has to run after this method. A name missing from the XAML
        /// leaves its field null.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Inflates the XAML tied to this type into this instance. Without this step there is
            // no name scope, and every lookup below finds nothing.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(FundAllocationRP));
            // MainMenuModel comes from the Model namespace, so this lookup binds an object
            // declared in the XAML that is not one of the Xamarin.Forms view types used elsewhere
            // in this method.
            TabMenuModel = this.FindByName<MainMenuModel>("TabMenuModel");
            // The element bound here is a RowDefinition, which is a grid row and not a view. Code
            // that uses this field is working with a row of a grid.
            BtClick = this.FindByName<RowDefinition>("BtClick");
            LbTitle = this.FindByName<Label>("LbTitle");
            LbTitle2 = this.FindByName<Label>("LbTitle2");
            LbPolicyID = this.FindByName<Label>("LbPolicyID");
            LbF2 = this.FindByName<Frame>("LbF2");
            LbF3 = this.FindByName<Frame>("LbF3");
            Lb1 = this.FindByName<Label>("Lb1");
            Lb2 = this.FindByName<Label>("Lb2");
            Lb3 = this.FindByName<Label>("Lb3");
            LbTxt = this.FindByName<Label>("LbTxt");
            // GridRadius is a control from the app's own Controls namespace, and is not a built-in
            // Xamarin.Forms type.
            GdR2 = this.FindByName<GridRadius>("GdR2");
            GDCon2 = this.FindByName<Grid>("GDCon2");
            // DropdownList is also a custom control from the Controls namespace. It is the only
            // list-type element looked up in this method.
            fundDataList = this.FindByName<DropdownList>("fundDataList");
            // From here to the fund totals, ten groups of ten lookups follow, one group per index
            // 1 to 10. Each group binds, in the same order, a name label, its stack layout, a
            // trash-can image, a sheet stack layout, a sheet label, a flag stack layout, a check
            // image, a grid, an entry and a box view. The number at the end of each name ties the
            // elements of one group together.
            fundName1 = this.FindByName<Label>("fundName1");
            SLfundName1 = this.FindByName<StackLayout>("SLfundName1");
            trashcan1 = this.FindByName<Image>("trashcan1");
            SLfundSheet1 = this.FindByName<StackLayout>("SLfundSheet1");
            fundSheet1 = this.FindByName<Label>("fundSheet1");
            SLfundSheetFLG1 = this.FindByName<StackLayout>("SLfundSheetFLG1");
            CheckHos1 = this.FindByName<Image>("CheckHos1");
            Gfund1 = this.FindByName<Grid>("Gfund1");
            Entry1 = this.FindByName<Entry>("Entry1");
            Bfund1 = this.FindByName<BoxView>("Bfund1");
            // Group 2 repeats the pattern of group 1. If a row is added or removed in the XAML,
            // its ten lookups and the matching fields must change together.
            fundName2 = this.FindByName<Label>("fundName2");
            SLfundName2 = this.FindByName<StackLayout>("SLfundName2");
            trashcan2 = this.FindByName<Image>("trashcan2");
            SLfundSheet2 = this.FindByName<StackLayout>("SLfundSheet2");
            fundSheet2 = this.FindByName<Label>("fundSheet2");
            SLfundSheetFLG2 = this.FindByName<StackLayout>("SLfundSheetFLG2");
            CheckHos2 = this.FindByName<Image>("CheckHos2");
            Gfund2 = this.FindByName<Grid>("Gfund2");
            Entry2 = this.FindByName<Entry>("Entry2");
            Bfund2 = this.FindByName<BoxView>("Bfund2");
            fundName3 = this.FindByName<Label>("fundName3");
            SLfundName3 = this.FindByName<StackLayout>("SLfundName3");
            trashcan3 = this.FindByName<Image>("trashcan3");
            SLfundSheet3 = this.FindByName<StackLayout>("SLfundSheet3");
            fundSheet3 = this.FindByName<Label>("fundSheet3");
            SLfundSheetFLG3 = this.FindByName<StackLayout>("SLfundSheetFLG3");
            CheckHos3 = this.FindByName<Image>("CheckHos3");
            Gfund3 = this.FindByName<Grid>("Gfund3");
            Entry3 = this.FindByName<Entry>("Entry3");
            Bfund3 = this.FindByName<BoxView>("Bfund3");
            fundName4 = this.FindByName<Label>("fundName4");
            SLfundName4 = this.FindByName<StackLayout>("SLfundName4");
            trashcan4 = this.FindByName<Image>("trashcan4");
            SLfundSheet4 = this.FindByName<StackLayout>("SLfundSheet4");
            fundSheet4 = this.FindByName<Label>("fundSheet4");
            SLfundSheetFLG4 = this.FindByName<StackLayout>("SLfundSheetFLG4");
            CheckHos4 = this.FindByName<Image>("CheckHos4");
            Gfund4 = this.FindByName<Grid>("Gfund4");
            Entry4 = this.FindByName<Entry>("Entry4");
            Bfund4 = this.FindByName<BoxView>("Bfund4");
            fundName5 = this.FindByName<Label>("fundName5");
            SLfundName5 = this.FindByName<StackLayout>("SLfundName5");
            trashcan5 = this.FindByName<Image>("trashcan5");
            SLfundSheet5 = this.FindByName<StackLayout>("SLfundSheet5");
            fundSheet5 = this.FindByName<Label>("fundSheet5");
            SLfundSheetFLG5 = this.FindByName<StackLayout>("SLfundSheetFLG5");
            CheckHos5 = this.FindByName<Image>("CheckHos5");
            Gfund5 = this.FindByName<Grid>("Gfund5");
            Entry5 = this.FindByName<Entry>("Entry5");
            Bfund5 = this.FindByName<BoxView>("Bfund5");
            fundName6 = this.FindByName<Label>("fundName6");
            SLfundName6 = this.FindByName<StackLayout>("SLfundName6");
            trashcan6 = this.FindByName<Image>("trashcan6");
            SLfundSheet6 = this.FindByName<StackLayout>("SLfundSheet6");
            fundSheet6 = this.FindByName<Label>("fundSheet6");
            SLfundSheetFLG6 = this.FindByName<StackLayout>("SLfundSheetFLG6");
            CheckHos6 = this.FindByName<Image>("CheckHos6");
            Gfund6 = this.FindByName<Grid>("Gfund6");
            Entry6 = this.FindByName<Entry>("Entry6");
            Bfund6 = this.FindByName<BoxView>("Bfund6");
            fundName7 = this.FindByName<Label>("fundName7");
            SLfundName7 = this.FindByName<StackLayout>("SLfundName7");
            trashcan7 = this.FindByName<Image>("trashcan7");
            SLfundSheet7 = this.FindByName<StackLayout>("SLfundSheet7");
            fundSheet7 = this.FindByName<Label>("fundSheet7");
            SLfundSheetFLG7 = this.FindByName<StackLayout>("SLfundSheetFLG7");
            CheckHos7 = this.FindByName<Image>("CheckHos7");
            Gfund7 = this.FindByName<Grid>("Gfund7");
            Entry7 = this.FindByName<Entry>("Entry7");
            Bfund7 = this.FindByName<BoxView>("Bfund7");
            fundName8 = this.FindByName<Label>("fundName8");
            SLfundName8 = this.FindByName<StackLayout>("SLfundName8");
            trashcan8 = this.FindByName<Image>("trashcan8");
            SLfundSheet8 = this.FindByName<StackLayout>("SLfundSheet8");
            fundSheet8 = this.FindByName<Label>("fundSheet8");
            SLfundSheetFLG8 = this.FindByName<StackLayout>("SLfundSheetFLG8");
            CheckHos8 = this.FindByName<Image>("CheckHos8");
            Gfund8 = this.FindByName<Grid>("Gfund8");
            Entry8 = this.FindByName<Entry>("Entry8");
            Bfund8 = this.FindByName<BoxView>("Bfund8");
            fundName9 = this.FindByName<Label>("fundName9");
            SLfundName9 = this.FindByName<StackLayout>("SLfundName9");
            trashcan9 = this.FindByName<Image>("trashcan9");
            SLfundSheet9 = this.FindByName<StackLayout>("SLfundSheet9");
            fundSheet9 = this.FindByName<Label>("fundSheet9");
            SLfundSheetFLG9 = this.FindByName<StackLayout>("SLfundSheetFLG9");
            CheckHos9 = this.FindByName<Image>("CheckHos9");
            Gfund9 = this.FindByName<Grid>("Gfund9");
            Entry9 = this.FindByName<Entry>("Entry9");
            Bfund9 = this.FindByName<BoxView>("Bfund9");
            // Group 10 is the last of the per-fund rows. No lookup here goes past index 10.
            fundName10 = this.FindByName<Label>("fundName10");
            SLfundName10 = this.FindByName<StackLayout>("SLfundName10");
            trashcan10 = this.FindByName<Image>("trashcan10");
            SLfundSheet10 = this.FindByName<StackLayout>("SLfundSheet10");
            fundSheet10 = this.FindByName<Label>("fundSheet10");
            SLfundSheetFLG10 = this.FindByName<StackLayout>("SLfundSheetFLG10");
            CheckHos10 = this.FindByName<Image>("CheckHos10");
            Gfund10 = this.FindByName<Grid>("Gfund10");
            Entry10 = this.FindByName<Entry>("Entry10");
            Bfund10 = this.FindByName<BoxView>("Bfund10");
            // These lookups bind the total label, its grid and the overall sum label, which come
            // after all the per-fund rows.
            fundTotal = this.FindByName<Label>("fundTotal");
            GfundTotal = this.FindByName<Grid>("GfundTotal");
            LbSumAll = this.FindByName<Label>("LbSumAll");
            // The Next button is the last element bound, and it completes the set of fields this
            // method fills.
            NextButton = this.FindByName<Button>("NextButton");
        }
    }
}
