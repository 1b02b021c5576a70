/*
 * Collects an age, a sex and a critical-illness coverage amount, then searches recommended plans
 * with them. The constructor prefills age and sex from the customer profile and wires the tap and
 * entry handlers. OnAppearing fills the amount picker through LoadData. Every input change calls
 * CheckValid, which marks the search button as enabled by setting its background colour, and the
 * search tap handler reads that colour as its gate. One Data instance is updated in place by the
 * sex taps, the picker and the search, then passed with the fetched plans to SicknessSearch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sickness : ContentPage
    {
        /// <summary>
        /// Checked and cleared at the start of the search tap handler, so a tap that arrives while
        /// it is false does nothing.
        /// </summary>
        bool FlagClick = true;
        PREMIUM_VALUE_MODEL Premium = new PREMIUM_VALUE_MODEL();
        List<ItemCheckBox> LSTsex;
        /// <summary>
        /// Becomes true once a sex is known, either from the profile or from a tap, and is one of
        /// CheckValid's three conditions.
        /// </summary>
        bool sexSelect = false;
        private List<ProductRecommendationModel> Datas;
        /// <summary>
        /// The request model from the caller, updated in place here and passed on to
        /// SicknessSearch.
        /// </summary>
        V_CAL_PREM_MODEL Data;
        /// <summary>
        /// The fixed list of coverage amounts built in LoadData, which is also handed to the next
        /// page.
        /// </summary>
        List<RATE_MODEL> RateData;
        /// <summary>
        /// The picker's current item, which stays null until the user makes a selection.
        /// </summary>
        RATE_MODEL RateSelec;
        IEventTracker eventTracker;

        public Sickness(V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "GuaranteeForFamily", this);
            this.BindingContext = TabMenuModel;

            Data = new V_CAL_PREM_MODEL();
            Data = _data;
            eventTracker = DependencyService.Get<IEventTracker>();

            // When the profile lookup returns null, the age box stays empty and neither sex is
            // preselected.
            var customer_age = publicClassApi.GetCustomerAgeAsync();
            if (customer_age != null)
            {
                // The age is shown with the " ปี" suffix, which the focus handlers strip and
                // re-append around editing.
                entryAge.Text = string.Format("{0} ปี", customer_age.currentAge);
            }
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                grid1.Margin = new Thickness(80, 20, 80, 20); //ความกว้างของกรอบ
                lbTitle.FontSize = 36; //ความสูงตัวหนังสือ ตรง "กรุณากรอกข้อมูลเพื่อค้นหาแบบประกันที่แนะนำ"
                dropdown.Margin = new Thickness(0, -6, 0, -6);
                entryAge.FontSize = 25; //ความสูงตัวหนังสือ ตรง "ระบุอายุ"
                sick.FontSize = 25; //ความสูงตัวหนังสือ ตรง "ความคุ้มครองโรคร้ายแรง"
                sex.FontSize = 25; //ความสูงตัวหนังสือ ตรง "เพศ"
                btn.FontSize = 35;
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                dropdown.Margin = new Thickness(0, 5, 0, 5);
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                dropdown.Margin = new Thickness(0, 10, 0, 10);
                sick.FontSize = 20;
            }

            lbTitle.Text = "กรุณากรอกข้อมูลเพื่อค้นหา\nแบบประกันที่แนะนำ".Replace("\n", Environment.NewLine);

            entryAge.Focused += EntryAge_Focused;
            entryAge.TextChanged += EntryAge_TextChanged;
            entryAge.Unfocused += EntryAge_Unfocused;
            LSTsex = new List<ItemCheckBox>();
            // Only the two recognised profile values preselect a checkbox; they map to "M" or "F"
            // in Data.SEX.
            if (customer_age != null && (customer_age.sex == "ชาย" || customer_age.sex == "หญิง"))
            {
                if (customer_age.sex == "ชาย")
                {
                    Data.SEX = "M";
                }
                if (customer_age.sex == "หญิง")
                {
                    Data.SEX = "F";
                }
                LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = customer_age.sex == "ชาย" ? true : false });
                LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = customer_age.sex == "หญิง" ? true : false });
                sexSelect = true;
            }
            else
            {
                LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = false });
                LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = false });
            }

            // Each checkbox is bound to its list item, so the tap handlers can read and change
            // that item's FLAG.
            CheckSexMale.ItemValue = LSTsex[0];
            CheckSexFemale.ItemValue = LSTsex[1];

            CheckSexMale.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Acts only when the tapped item's FLAG is already true. It then clears the
                    // other item and rebinds it with a clear followed by a set, because setting
                    // the same instance again would not register as a change and the other box
                    // would not redraw.
                    if (LSTsex[0].FLAG == true)
                    {
                        LSTsex[1].FLAG = false;
                        CheckSexFemale.ClearValue(CustomerApp.Controls.CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexFemale.SetValue(CustomerApp.Controls.CustomCheckBoxCircle.ItemValueProperty, LSTsex[1]);
                        sexSelect = true;
                        Data.SEX = "M";
                        CheckValid();
                    }
                })
            });
            CheckSexFemale.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Mirrors the male handler, with the two items swapped and SEX set to "F".
                    if (LSTsex[1].FLAG == true)
                    {
                        LSTsex[0].FLAG = false;
                        CheckSexMale.ClearValue(CustomerApp.Controls.CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexMale.SetValue(CustomerApp.Controls.CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
                        sexSelect = true;
                        Data.SEX = "F";
                        CheckValid();
                    }
                })
            });
            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        // The button colour serves as the validity flag, because CheckValid
                        // assigns this exact colour only when every input is valid.
                        if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                        {
                            FlagClick = true;
                            Data.NAME_ID = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null;
                            // The " ปี" suffix is removed before parsing, so "35 ปี" is stored as
                            // 35.
                            Data.AGE = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                            Data.PRODUCT_GROUP = "CIS";
                            // By this point the picker has a selection, because CheckValid
                            // requires one before it sets the enabled colour.
                            Data.SUMM = RateSelec.RATE_VALUE;

                            try
                            {
                                await PopupExtension.ShowLoading();

                                var JSONData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/productrecommendation/list/9/0,1000");
                                if (JSONData != null)
                                {
                                    Datas = new List<ProductRecommendationModel>();
                                    Datas = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(JSONData.ToString());
                                    // PLAN_IDs is rebuilt on each search, so repeated searches do
                                    // not pile up IDs from earlier results.
                                    Data.PLAN_IDs = new List<string>();
                                    foreach (var item in Datas)
                                    {
                                        Data.PLAN_IDs.Add(item.PlanID);
                                    }
                                    await this.Navigation.PushAsync(new SicknessSearch(Datas, RateSelec, RateData, Data));
                                    // The event is sent after navigation, and the room rate is
                                    // reported as "none" when it is null or zero.
                                    eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam(
                                        "click-search_insurance",
                                        "",
                                        "",
                                        (Data.SEX == "M" ? "ชาย" : "หญิง"),
                                        Data.ROOM_RATE != null && Data.ROOM_RATE != 0 ? $"{Data.ROOM_RATE}" : "none"));
                                }
                                else
                                {
                                    // A null response means the API call failed, so the page stays
                                    // as it is.
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                                }
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "OK");
                            }
                            finally
                            {
                                // Runs on every path, so the loading popup shown above is always
                                // dismissed.
                                await PopupExtension.HideLoading();
                            }

                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณากรอกข้อมูลให้ครบ", "ตกลง");
                        }
                        // Restores the gate after the invalid-input alert as well.
                        FlagClick = true;
                    }
                })
            });

            sick.SelectedIndexChanged += sick_SelectedIndexChanged;
        }

        private void sick_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            // When the selection is cleared, the item is null: RateSelec becomes null while
            // Data.SUMM keeps its previous amount.
            var value = sick.SelectedItem as RATE_MODEL;
            RateSelec = new RATE_MODEL();
            RateSelec = value;
            if (value != null) Data.SUMM = value.RATE_VALUE;
            CheckValid();
        }

        /// <summary>
        /// The search button gets the enabled colour only when the age text is not blank, a sex is
        /// selected, an amount is picked and the parsed age is not zero. For example, "35 ปี"
        /// parses to 35 and enables the button, while "0 ปี" parses to 0 and leaves it grey.
        /// </summary>
        public async void CheckValid()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(entryAge.Text) && sexSelect && sick.SelectedItem!=null)
                {
                    var age = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                    if(age != 0)
                    {
                        btnSearch.BackgroundColor = Color.FromHex("#0057a8");
                    }
                    else
                    {
                        btnSearch.BackgroundColor = Color.FromHex("#D7D8D8");
                    }
                }
                else
                {
                    btnSearch.BackgroundColor = Color.FromHex("#D7D8D8");
                }
            }
            catch
            {
                DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "ตกลง");
            }
        }

        /// <summary>
        /// Strips the suffix while the box has focus, so the user edits only the number.
        /// </summary>
        void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.Text = entry.Text.Replace(" ปี", "");
            }
        }
        /// <summary>
        /// Re-appends the suffix to any non-blank text and re-runs validation either way, so
        /// clearing the age greys the button again.
        /// </summary>
        void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.Text = entry.Text + " ปี";
                CheckValid();
            }
            else
            {
                entry.Text = entry.Text;
                CheckValid();
            }
        }
        /// <summary>
        /// Reformats the text through TextCommaInt only while the suffix is absent, so the suffix
        /// added on unfocus survives. Assigning Text here raises this event again.
        /// </summary>
        void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (!entry.Text.Contains("ปี"))
            {
                entry.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }

        /// <summary>
        /// Runs every time the page is shown. When there is no connection it opens the internet
        /// popup instead of loading the amounts.
        /// </summary>
        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("suitable_insurance", null);
            base.OnAppearing();
            
            if (publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                await LoadData();

            }
        }

        async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The picker is filled only while it is empty, so returning from SicknessSearch
                // keeps the user's selection.
                if (sick.Items.Count == 0)
                {
                    RateData = new List<RATE_MODEL>();
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 100000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 200000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 300000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 400000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 500000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 750000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 1000000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 2000000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 3000000 });
                    RateData.Add(new RATE_MODEL { RATE_VALUE = 5000000 });

                    // ItemsSource is reset to null before the new list is assigned.
                    sick.ItemsSource = null;
                    sick.ItemsSource = RateData;
                }
            }
            catch (Exception ex)
            {
                // When loading fails, the user sees an alert and the page is popped without
                // animation.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
    }
}
