/*
 * Collects age, monthly income and sex for a family-group insurance search, then fetches product
 * recommendations and opens the results page. The constructor pre-fills age and sex from the
 * customer profile and wires the entry and tap handlers. Each entry drops its unit suffix while
 * focused, reformats digits while typing, and adds the suffix back on unfocus. Every edit ends in
 * CheckValid, which paints the search button blue only when all three inputs are usable. The
 * search tap then reads that blue colour as its sign that the form is complete. The chosen values
 * go into the shared thisData object, which is passed on with the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controls;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using static CustomerApp.PublicClass.PublicClassConvert;
using Entry = Xamarin.Forms.Entry;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class GuaranteeForFamily : ContentPage
    {
        /// <summary>
        /// Guards the search tap against overlapping runs; it is cleared on entry and set back to
        /// true when the handler finishes.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Holds exactly two items, male at index 0 and female at index 1; the tap handlers and
        /// CheckValid depend on that order.
        /// </summary>
        List<ItemCheckBox> LSTsex;
        /// <summary>
        /// True once a sex is known, either from the profile or from a tap; CheckValid requires it
        /// before the search button can turn blue.
        /// </summary>
        bool sexSelect = false;
        List<ProductRecommendationModel> Data;
        /// <summary>
        /// The request model passed in by the caller; SEX, AGE, income, NAME_ID, PRODUCT_GROUP and
        /// PLAN_IDs are written into it before it goes to the results page.
        /// </summary>
        V_CAL_PREM_MODEL thisData;
        public GuaranteeForFamily(V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
                On<iOS>().SetUseSafeArea(true);
            // Builds the responsive menu model, which also serves as the page's binding context.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "GuaranteeForFamily", this, true, false, true);
            this.BindingContext = TabMenuModel;

            thisData = new V_CAL_PREM_MODEL();
            thisData = _data;

            // Profile lookup; if it returns null, age stays empty and neither sex box starts
            // checked.
            FactorCustomerResult reg = PublicClass.publicClassApi.GetCustomerAgeAsync();
            if (reg != null)
            {
                entryAge.Text = reg.currentAge + " ปี";
            }
            // Android tablets get wider margins and larger fonts; all other devices keep the
            // layout from XAML.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                grid1.Margin = new Thickness(80, 20, 80, 20);
                lbTitle.FontSize = 36;
                entryInCome.FontSize = 25;
                entryAge.FontSize = 25;
                sex.FontSize = 25;
                btn.FontSize = 35;
            }
            lbTitle.Text = "กรุณากรอกข้อมูลเพื่อค้นหา\nแบบประกันที่แนะนำ".Replace("\n", Environment.NewLine);
            entryAge.Focused += EntryAge_Focused;
            entryAge.Unfocused += EntryAge_Unfocused;
            entryAge.TextChanged += EntryAge_TextChanged;
            entryInCome.Focused += EntryInCome_Focused;
            entryInCome.Unfocused += EntryInCome_Unfocused;
            entryInCome.TextChanged += EntryInCome_TextChanged;
            LSTsex = new List<ItemCheckBox>();
            // Only the two recognised profile values preselect a sex, mapped to "M" or "F"; any
            // other value leaves both boxes clear and sexSelect false.
            if (reg != null && (reg.sex == "ชาย" || reg.sex == "หญิง"))
            {
                if (reg.sex == "ชาย")
                {
                    thisData.SEX = "M";
                }
                if (reg.sex == "หญิง")
                {
                    thisData.SEX = "F";
                }
                LSTsex.Add(new ItemCheckBox() { Text = "ชาย", FLAG = reg.sex == "ชาย" ? true : false });
                LSTsex.Add(new ItemCheckBox() { Text = "หญิง", FLAG = reg.sex == "หญิง" ? true : false });

                sexSelect = true;
            }
            else
            {
                LSTsex.Add(new ItemCheckBox() { Text = "ชาย", FLAG = false });
                LSTsex.Add(new ItemCheckBox() { Text = "หญิง", FLAG = false });
            }


            CheckSexMale.ItemValue = LSTsex[0];
            CheckSexFemale.ItemValue = LSTsex[1];

            // The handler runs only when the tapped item's FLAG is now set, so tapping an already
            // checked box changes nothing here.
            CheckSexMale.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (LSTsex[0].FLAG)
                    {
                        LSTsex[1].FLAG = false;
                        // Clearing and then setting the same item object makes the bindable
                        // property register a change, so the other box redraws as unchecked.
                        CheckSexFemale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexFemale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[1]);
                        sexSelect = true;
                        thisData.SEX = "M";
                        CheckValid();
                    }
                })
            });
            CheckSexFemale.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Mirrors the male handler: it clears the male item and records "F".
                    if (LSTsex[1].FLAG)
                    {
                        LSTsex[0].FLAG = false;
                        CheckSexMale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexMale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
                        sexSelect = true;
                        thisData.SEX = "F";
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
                        // The blue colour is the validity flag set by CheckValid, so this check
                        // depends on CheckValid having run after the last edit.
                        if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                        {
                            FlagClick = true;
                            // A blank user id is sent as null rather than as an empty string.
                            thisData.NAME_ID = !string.IsNullOrWhiteSpace(PublicClass.UserId.MyProperty) ? PublicClass.UserId.MyProperty : null;
                            // The unit suffixes are removed before numeric conversion, because
                            // Unfocused appends them to the displayed text.
                            thisData.AGE = PublicClass.PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                            thisData.INCOME_PER_MONTH = PublicClass.PublicClassConvert.ChangeToNumeric(entryInCome.Text.Replace(" บาท", ""));
                            thisData.PRODUCT_GROUP = "FAM";
                            try
                            {
                                await PopupExtension.ShowLoading();
                                // A null response shows a connection alert. Failures during the
                                // request or deserialisation show the exception message, and the
                                // finally block always hides the loading popup.
                                var jsonData = await PublicClass.publicClassApi.GetDataApiAsync(PublicClass.publicClassApi.UrlApiEddy + "api/v1/productrecommendation/list/1/0,1000");
                                if (jsonData != null)
                                {
                                    Data = new List<ProductRecommendationModel>();
                                    Data = JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(jsonData.ToString());
                                    // Collects every returned PlanID, in response order, so the
                                    // results page receives the plan list together with the full
                                    // models.
                                    thisData.PLAN_IDs = new List<string>();
                                    foreach (ProductRecommendationModel item in Data)
                                    {
                                        thisData.PLAN_IDs.Add(item.PlanID);

                                    }
                                    await Navigation.PushAsync(new GuaranteeForFamilySearch(Data, thisData));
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
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Strips the suffix on focus so the user edits only the number; Unfocused adds it back.
        /// </summary>
        private void EntryInCome_Focused(object sender, FocusEventArgs e)
        {
            Entry txt = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(txt.Text))
            {
                txt.Text = txt.Text.Replace(" บาท", "");
            }
        }
        private void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            Entry txt = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(txt.Text))
            {
                txt.Text = txt.Text.Replace(" ปี", "");
            }
        }

        /// <summary>
        /// Formats the typed income as digit groups. Any input longer than 11 characters is
        /// replaced with the 11-character cap "999,999,999".
        /// </summary>
        private void EntryInCome_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry txt = (Entry)sender;
            // Skips text that already carries the suffix, so the value written by Unfocused is not
            // reformatted. Writing Text here raises this event again for the formatted value.
            if (!txt.Text.Contains("บาท"))
            {
                txt.Text = TextCommaInt(e.NewTextValue.Count() > 11 ? "999,999,999" : e.NewTextValue);
            }
        }
        /// <summary>
        /// Same digit-group formatting as income, but with no length cap.
        /// </summary>
        private void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry txt = (Entry)sender;
            if (!txt.Text.Contains("ปี"))
            {
                txt.Text = TextCommaInt(e.NewTextValue);
            }
        }

        /// <summary>
        /// Appends the suffix only to non-blank text, then rechecks validity either way, so
        /// clearing the field disables the button.
        /// </summary>
        private void EntryInCome_Unfocused(object sender, FocusEventArgs e)
        {
            Entry txt = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(txt.Text))
            {
                txt.Text = txt.Text + " บาท";
                CheckValid();
            }
            else
            {
                txt.Text = txt.Text;
                CheckValid();
            }
        }
        private void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            Entry txt = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(txt.Text))
            {
                txt.Text = txt.Text + " ปี";
                CheckValid();
            }
            else
            {
                txt.Text = txt.Text;
                CheckValid();
            }
        }

        /// <summary>
        /// Sets the button colour that the search tap treats as its enable state: "#0057a8" when
        /// valid and "#D7D8D8" otherwise. Being async void, its alert cannot be awaited by callers.
        /// </summary>
        public async void CheckValid()
        {
            try
            {
                // Both entries must be non-null and a sex must be chosen. An entry that has never
                // been edited may still hold null text.
                if (entryInCome.Text.IsNotNull() && entryAge.Text.IsNotNull() && sexSelect)
                {
                    long inCome = PublicClass.PublicClassConvert.ChangeToNumeric(entryInCome.Text.Replace(" บาท", ""));
                    long age = PublicClass.PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                    // A field that converts to 0 counts as missing, so age 0 or income 0 keeps the
                    // button grey.
                    if (inCome != 0 && age != 0)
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
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "ตกลง");
            }
        }
    }
}
