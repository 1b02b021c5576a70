/*
 * Collects age, monthly income, sex and saving period for a savings-plan recommendation search,
 * then passes them with the recommended product list to SaveMoneySearch. The constructor pre-fills
 * age and sex from the customer record. It wires focus and text handlers that strip and re-append
 * unit suffixes, and attaches tap handlers to the two sex circles and the search button.
 * OnAppearing checks connectivity and fills the saving-period picker from the age-range service.
 * Leaving an entry, tapping a sex circle or changing the period calls CheckValid, which colours
 * the search button; the search tap reads that colour to decide whether to proceed, and all
 * choices gather in thisData.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveMoney : ContentPage
    {
        /// <summary>
        /// Gate for the search button tap: a tap is acted on only while this is true, and the
        /// handler clears it on entry and restores it before finishing.
        /// </summary>
        bool FlagClick;

        /// <summary>
        /// The two sex items, male at index 0 and female at index 1, are bound to CheckSexMale and
        /// CheckSexFemale; the tap handlers index into this list by those positions.
        /// </summary>
        List<ItemCheckBox> LSTsex;
        /// <summary>
        /// Set once either sex has been chosen, from the customer record or a tap; CheckValid
        /// requires it before enabling search.
        /// </summary>
        bool sexSelect;

        /// <summary>
        /// Recommendation list from the last search, forwarded to SaveMoneySearch together with
        /// thisData.
        /// </summary>
        List<ProductRecommendationModel> Datas;
        V_AGERANGE_DDL_MODEL Data;

        /// <summary>
        /// Request model built up across the page (SEX, SAVING_TIME, AGE, income, plan IDs) and
        /// handed to the next page on search.
        /// </summary>
        V_CAL_PREM_MODEL thisData;
        public SaveMoney(V_CAL_PREM_MODEL _data)
        {
            FlagClick = true;
            sexSelect = false;
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "GuaranteeForFamily", this, true, false, true);
            BindingContext = TabMenuModel;

            thisData = new V_CAL_PREM_MODEL();
            thisData = _data;

            ///เก็บอายุของลูกค้า
            var dataCus = publicClassApi.GetCustomerAgeAsync();
            if (dataCus != null)
            {
                // The suffix is already present, so EntryAge_TextChanged will not reformat this
                // value; its handler is also attached only later in the constructor.
                entryAge.Text = string.Format("{0} ปี", dataCus.currentAge);
            }

            if (Device.RuntimePlatform == "Android")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    grid1.Margin = new Thickness(80, 20, 80, 20);
                    lbTitle.FontSize = 36;
                    dropdown.Margin = new Thickness(0, -6, 0, -6);

                    entryAge.FontSize = 25;
                    entryInCome.FontSize = 25;
                    sex.FontSize = 25;
                    time.FontSize = 25;
                    btn.FontSize = 35;
                }
            }
            if (Device.RuntimePlatform == "iOS")
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    dropdown.Margin = new Thickness(0, 10, 0, 10);
                }

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    dropdown.Margin = new Thickness(0, 10, 0, 10);
                    time.FontSize = 20;
                }

            }

            lbTitle.Text = "กรุณากรอกข้อมูลเพื่อค้นหา\nแบบประกันที่แนะนำ".Replace("\n", Environment.NewLine);

            entryAge.Focused += EntryAge_Focused;
            entryAge.Unfocused += EntryAge_Unfocused;
            entryAge.TextChanged += EntryAge_TextChanged;

            entryInCome.Focused += EntryInCome_Focused;
            entryInCome.Unfocused += EntryInCome_Unfocused;
            entryInCome.TextChanged += EntryInCome_TextChanged;

            LSTsex = new List<ItemCheckBox>();

            if (dataCus != null)
            {
                // Only the two recognised values preselect a circle and set SEX; any other value,
                // or no customer record, leaves both unchecked and sexSelect false.
                if (dataCus.sex == "ชาย" || dataCus.sex == "หญิง")
                {
                    if (dataCus.sex == "ชาย")
                    {
                        thisData.SEX = "M";
                    }
                    if (dataCus.sex == "หญิง")
                    {
                        thisData.SEX = "F";
                    }
                    LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = (dataCus.sex == "ชาย") ? true : false });
                    LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = (dataCus.sex == "หญิง") ? true : false });
                    sexSelect = true;
                }
                else
                {
                    LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = false });
                    LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = false });
                }
            }
            else
            {
                LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = false });
                LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = false });
            }


            // The controls hold references to the list items, so changing FLAG on an item is seen
            // by the bound circle.
            CheckSexMale.ItemValue = LSTsex[0];
            CheckSexFemale.ItemValue = LSTsex[1];

            CheckSexMale.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () =>
            {
                // Acts only when the male item's FLAG is true after the tap. It unchecks the
                // female item, then clears and re-sets the female control's ItemValue with the
                // same object. Setting a bindable property to its current value raises no change,
                // so the clear is what makes that circle redraw.
                if (LSTsex[0].FLAG == true)
                {
                    LSTsex[1].FLAG = false;
                    CheckSexFemale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    CheckSexFemale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[1]);
                    sexSelect = true;
                    thisData.SEX = "M";
                    CheckValid();
                }
            }) });
            CheckSexFemale.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
            {
                // Mirror of the male handler: on a checked female item it unchecks male, forces
                // that circle to redraw, and records SEX as F.
                if (LSTsex[1].FLAG == true)
                {
                    LSTsex[0].FLAG = false;
                    CheckSexMale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    CheckSexMale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
                    sexSelect = true;
                    thisData.SEX = "F";
                    CheckValid();
                }
            }) });

            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => {
                if (FlagClick == true)
                {
                    FlagClick = false;
                    // The button colour is the validity state: CheckValid paints it this blue only
                    // when all four inputs are filled and age and income parse to non-zero.
                    if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                    {
                        FlagClick = true;
                        thisData.NAME_ID = !String.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null;
                        // Strips the display suffixes before parsing, so an age shown as "35 ปี"
                        // becomes 35 and income "25,000 บาท" is parsed from "25,000".
                        thisData.AGE = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                        thisData.INCOME_PER_MONTH = PublicClassConvert.ChangeToNumeric(entryInCome.Text.Replace(" บาท", ""));
                        thisData.PRODUCT_GROUP = "SAV";
                        try
                        {
                            await PopupExtension.ShowLoading();
                            // The request carries no filters from the form; the fixed path fetches
                            // the recommendation list, and the user's inputs travel to
                            // SaveMoneySearch inside thisData instead.
                            JsonValue jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + ("api/v1/productrecommendation/list/3/0,1000"));
                            if (jsonData != null)
                            {
                                Datas = new List<ProductRecommendationModel>();
                                Datas = JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(jsonData.ToString());

                                // PLAN_IDs is rebuilt from scratch on each search, so repeated
                                // searches do not accumulate IDs from earlier results.
                                thisData.PLAN_IDs = new List<string>();
                                foreach (var item in Datas)
                                {
                                    thisData.PLAN_IDs.Add(item.PlanID);
                                }
                                await Navigation.PushAsync(new SaveMoneySearch(Datas, thisData));
                            }
                            else
                            {
                                // A null response is treated as a connection failure; the page
                                // stays open so the user can retry.
                                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "OK");
                        }
                        finally
                        {
                            // Runs after navigation, an alert or an exception alike, so the
                            // loading popup shown above is hidden on every path.
                            await PopupExtension.HideLoading();
                        }
                    }
                    else
                    {
                        await DisplayAlert("แจ้งเตือน", "กรุณากรอกข้อมูลให้ครบ", "ตกลง");
                    }
                    FlagClick = true;

                }
                

            })});

            time.SelectedIndexChanged += time_SelectedIndexChanged;

        }



        /// <summary>
        /// Removes the unit suffix while editing so the user works on the bare number; Unfocused
        /// appends it again.
        /// </summary>
        private void EntryInCome_Focused(object sender, FocusEventArgs e)
        {
            var entryText = (Entry)sender;
            if (!String.IsNullOrWhiteSpace(entryText.Text))
            {
                entryText.Text = entryText.Text.Replace(" บาท", "");
            }
        }

        private void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            var entryText = (Entry)sender;
            if (!String.IsNullOrWhiteSpace(entryText.Text))
            {
                entryText.Text = entryText.Text.Replace(" ปี", "");
            }
        }

        private void EntryInCome_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entryText = (Entry)sender;

            // Reformatting is skipped while the suffix is present, which covers the moment
            // Unfocused appends " บาท". Setting Text here raises TextChanged again, and the repeat
            // settles once formatting returns the same text. Input longer than 11 characters is
            // replaced by "999,999,999", itself 11 characters, so a value already at the cap stays
            // there.
            if (!entryText.Text.Contains("บาท"))
            {
                entryText.Text = PublicClassConvert.TextCommaInt(e.NewTextValue.Count() > 11 ? "999,999,999" : e.NewTextValue);
            }
        }

        private void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entryText = (Entry)sender;
            // Same suffix guard as income but with no length cap; the digits go through
            // TextCommaInt as typed.
            if (!entryText.Text.Contains("ปี"))
            {
                entryText.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }

        private void EntryInCome_Unfocused(object sender, FocusEventArgs e)
        {
            var entryText = (Entry)sender;
            // Both branches call CheckValid, so clearing an entry re-evaluates the button as well
            // as filling it.
            if (!String.IsNullOrWhiteSpace(entryText.Text))
            {
                entryText.Text = entryText.Text + " บาท";

                CheckValid();
            }
            else
            {
                entryText.Text = entryText.Text;
                CheckValid();
            }
        }

        private void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            var entryText = (Entry)sender;
            if (!String.IsNullOrWhiteSpace(entryText.Text))
            {
                entryText.Text = entryText.Text + " ปี";

                CheckValid();
            }
            else
            {
                entryText.Text = entryText.Text;
                CheckValid();
            }
        }


        public async void CheckValid()
        {
            try
            {
                // All four inputs must be present: both entries non-blank, a sex chosen and a
                // saving period selected. A blank input takes the else branch and greys the
                // button.
                if (!String.IsNullOrWhiteSpace(entryInCome.Text) && !String.IsNullOrWhiteSpace(entryAge.Text) && sexSelect == true && time.SelectedItem != null)
                {
                    long CheckInCome = PublicClassConvert.ChangeToNumeric(entryInCome.Text.Replace(" บาท", ""));
                    long CheckAge = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));

                    // Zero from parsing, for example "0 ปี", does not turn the button blue.
                    if (CheckInCome != 0 && CheckAge != 0)
                    {
                        btnSearch.BackgroundColor = Color.FromHex("#0057a8");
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


        void time_SelectedIndexChanged(object sender, EventArgs e)
        {
            var Sender = (Picker)sender;
            // Only a V_AGE_RANGE_MODEL item updates SAVING_TIME; its VALUE is what the search
            // carries forward.
            if (time.SelectedItem is V_AGE_RANGE_MODEL selectedItem) thisData.SAVING_TIME = selectedItem.VALUE;

            CheckValid();
        }

        /// <summary>
        /// Runs on every appearance, including returning from SaveMoneySearch.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ///////////CheckConnect////////////////////////
            if (publicClassApi.CheckConnect() == false)
            {
                // When offline, the popup is shown and the picker is not loaded.
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }
            else
            {
                await LoadData();
            }
        }

        private async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                // The age-range list is fetched only while the picker is empty, so coming back to
                // this page keeps the loaded items and the current selection.
                if (time.Items.Count == 0)
                {
                    var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetAgeRange/", null);

                    // Expected reply: a status field equal to the text "True" and an output field
                    // that holds the serialised V_AGERANGE_DDL_MODEL. A missing field throws here
                    // and lands in the catch below.
                    var jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            // A blank output leaves the picker empty and the page open, so the
                            // next appearance tries again.
                            if (!String.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                Data = new V_AGERANGE_DDL_MODEL();
                                Data = JsonConvert.DeserializeObject<V_AGERANGE_DDL_MODEL>(jsonDoc["output"].ToString());
                                // Service-level failure inside a successful reply shows its
                                // ErrorMessage and leaves the page, because search cannot be
                                // enabled without a saving period.
                                if (Data.ProcessResult.Successed)
                                {
                                    // Resetting to null before assigning makes the picker rebuild
                                    // its items from the new collection.
                                    time.ItemsSource = null;
                                    time.ItemsSource = Data.V_AGE_RANGE_Collection;
                                }
                                else
                                {
                                    await DisplayAlert("Alert", Data.ProcessResult.ErrorMessage, "OK");
                                    await Navigation.PopAsync(false);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // A status other than "True" shows the service's textError and closes
                            // the page without animation.
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                            await Navigation.PopAsync(false);
                            return;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Any exception, including malformed JSON or a failed request, closes the page,
                // since the picker cannot be filled.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
                return;
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
    }
}
