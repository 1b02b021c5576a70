/*
 * A form page that collects an age, a sex and a wanted monthly pension, then fetches retirement
 * product recommendations and opens the results page. The constructor pre-fills age and sex from
 * the customer age lookup and wires the focus, text and tap handlers. Each edit or tap calls
 * CheckValid, which writes the search button's background colour. The search command reads that
 * colour as its go-ahead and copies the inputs into the shared Data model. It then gathers the
 * returned plan IDs into Data and pushes RetireSearch with both the list and Data.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.Linq.Expressions;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using PanCardView.Extensions;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Retire : ContentPage
    {
        /// <summary>
        /// Guards the search command against overlapping runs: cleared when a tap starts and set
        /// back after the work or alert finishes.
        /// </summary>
        bool FlagClick;
        /// <summary>
        /// Always two items, index 0 for male and index 1 for female; the same objects are given to
        /// the two checkbox controls, so the tap commands read the FLAG values those controls hold.
        /// </summary>
        List<ItemCheckBox> LSTsex;
        /// <summary>
        /// Becomes true once a sex is known, from pre-fill or a tap; CheckValid will not enable
        /// search without it.
        /// </summary>
        Boolean sexSelect;
        /// <summary>
        /// The request model from the caller, changed in place (SEX, NAME_ID, AGE, pension, product
        /// group, plan IDs) and then handed on to RetireSearch.
        /// </summary>
        V_CAL_PREM_MODEL Data;
        List<ProductRecommendationModel> Datas;
        public Retire(V_CAL_PREM_MODEL _data)
        {
            FlagClick = true;
            sexSelect = false;
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "GuaranteeForFamily", this, true, false, true);
            BindingContext = TabMenuModel;
            Data = new V_CAL_PREM_MODEL();
            Data = _data;
            // If the lookup returns null, the age box stays empty and neither sex is checked.
            var datas = publicClassApi.GetCustomerAgeAsync();
            if (datas != null)
            {
                entryAge.Text = string.Format("{0} ปี", datas.currentAge);
            }
            // Android tablets get wider margins and larger fonts.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                grid1.Margin = new Thickness(80, 20, 80, 20);
                lbTitle.FontSize = 36;
                entryAge.FontSize = 25;
                sex.FontSize = 25;
                MoneyRetire.FontSize = 25;
                btn.FontSize = 35;
            }
            lbTitle.Text = "กรุณากรอกข้อมูลเพื่อค้นหา\nแบบประกันที่แนะนำ".Replace("\n", Environment.NewLine);
            // Focus removes the unit suffix for editing; losing focus appends it again and
            // re-validates; text changes reformat the number only while no suffix is present.
            entryAge.Focused += EntryAge_Focused;
            entryAge.Unfocused += EntryAge_Unfocused;
            entryAge.TextChanged += EntryAge_TextChanged;
            MoneyRetire.Focused += MoneyRetire_Focused;
            MoneyRetire.Unfocused += MoneyRetire_Unfocused;
            MoneyRetire.TextChanged += MoneyRetire_TextChanged;
            LSTsex = new List<ItemCheckBox>();
            // Only the two known sex values pre-select a box; any other value leaves both
            // unchecked and sexSelect false.
            if (datas != null && (datas.sex == "ชาย" || datas.sex == "หญิง"))
            {
                if(datas.sex == "ชาย") { Data.SEX = "M"; }
                if(datas.sex == "หญิง") { Data.SEX = "F"; }
                LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = (datas.sex == "ชาย" ? true : false) });
                LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = (datas.sex == "หญิง" ? true : false) });
                sexSelect = true;
            }
            else 
            {
                LSTsex.Add(new ItemCheckBox { Text = "ชาย", FLAG = false });
                LSTsex.Add(new ItemCheckBox { Text = "หญิง", FLAG = false });
            }
            CheckSexMale.ItemValue = LSTsex[0];
            CheckSexFemale.ItemValue = LSTsex[1];
            CheckSexMale.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Acts only when the male item is flagged; the female item is then unflagged
                    // and its control's ItemValue is cleared before being set again, because
                    // setting the same object back would not raise a property change.
                    if (LSTsex[0].FLAG)
                    {
                        LSTsex[1].FLAG = false;
                        CheckSexFemale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexFemale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[1]);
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
                    // Mirror of the male handler: unflags the male item and refreshes its control
                    // the same way.
                    if (LSTsex[1].FLAG)
                    {
                        LSTsex[0].FLAG = false;
                        CheckSexMale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexMale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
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
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // The enabled colour is written only by CheckValid, so it stands for a
                        // valid form.
                        if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                        {
                            FlagClick = true;
                            // NAME_ID is sent as null when no user id is stored.
                            Data.NAME_ID = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null;
                            // Suffixes are stripped before conversion, so an age shown as "35 ปี"
                            // is read as 35.
                            Data.AGE = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                            Data.PENSION_PER_MONTH = PublicClassConvert.ChangeToNumeric(MoneyRetire.Text.Replace(" บาท", ""));
                            Data.PRODUCT_GROUP = "RTI";
                            try
                            {
                                await PopupExtension.ShowLoading();
                                // A null reply counts as a connection failure and shows an alert
                                // instead of navigating.
                                var jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiEddy + "api/v1/productrecommendation/list/19/0,1000");
                                if (jsonData != null)
                                {
                                    Datas = new List<ProductRecommendationModel>();
                                    Datas = JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(jsonData.ToString());
                                    // PLAN_IDs is rebuilt from scratch with one entry per
                                    // recommendation, in list order.
                                    Data.PLAN_IDs = new List<string>();
                                    foreach (var items in Datas)
                                    {
                                        Data.PLAN_IDs.Add(items.PlanID);
                                    }
                                    await Navigation.PushAsync(new RetireSearch(Datas, Data));
                                }
                                else 
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                                }
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + ex.Message, "OK");
                            }
                            finally 
                            {
                                await PopupExtension.HideLoading();
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "กรุณากรอกข้อมูลให้ครบ", "ตกลง");
                        }
                        // Restored here as well, so the next tap works after the incomplete-form
                        // alert.
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Sets the enabled colour only when both boxes hold text, sex is chosen and both numbers
        /// are non-zero; for example, a pension of "0 บาท" leaves the button grey.
        /// </summary>
        async void CheckValid()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(MoneyRetire.Text) && !string.IsNullOrWhiteSpace(entryAge.Text) && sexSelect == true)
                {
                    // Despite their names, male holds the pension amount and female holds the age.
                    var male = PublicClassConvert.ChangeToNumeric(MoneyRetire.Text.Replace(" บาท", ""));
                    var female = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                    if (male != 0 && female != 0)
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
        /// Skipped once the unit suffix is present, so the text appended on unfocus is not
        /// reformatted. Input longer than 11 characters is replaced by "999,999,999", which is
        /// itself 11 characters long.
        /// </summary>
        private void MoneyRetire_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (!entry.Text.Contains("บาท"))
            {
                entry.Text = PublicClassConvert.TextCommaInt(e.NewTextValue.Count() > 11 ? "999,999,999" : e.NewTextValue);
            }
        }

        private void MoneyRetire_Unfocused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                // The suffix is for display only; CheckValid and the search command remove it
                // before conversion.
                entry.Text = entry.Text + " บาท";
                CheckValid();
            }
            else
            {
                entry.Text = entry.Text;
                CheckValid();
            }
        }

        private void MoneyRetire_Focused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                // Removing the suffix makes the TextChanged formatting apply again while the user
                // types.
                entry.Text = entry.Text.Replace(" บาท", "");
            }
        }

        private void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                // Same as the pension box: the bare number is edited while the box has focus.
                entry.Text = entry.Text.Replace(" ปี", "");
            }
        }

        private void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                // Appends the year suffix and re-checks the form, matching the pension box.
                entry.Text = entry.Text + " ปี";
                CheckValid();
            }
            else
            {
                entry.Text = entry.Text;
                CheckValid();
            }
        }

        private void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            // Same formatting as the pension box but without the length cap.
            if (!entry.Text.Contains("ปี"))
            {
                entry.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }
    }
}
