/*
 * Collects the parent's age, the child's age and the parent's sex to look up education insurance
 * plans, then opens the results page. The constructor fills the form from the customer profile
 * when one is returned and wires the entry and tap handlers. While an age entry has focus it holds
 * a bare number; when it loses focus it gets the " ปี" suffix. CheckValid turns the search button
 * blue or grey, and the search tap reads that colour to decide whether to run. A successful search
 * fills the shared Data model and hands it, with the result list, to educationSearch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using FFImageLoading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class education : ContentPage
    {
        /// <summary>
        /// Guards the search tap so a second tap is ignored while one is still being handled; it is
        /// reset after the handler's await chain finishes.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// Always holds two items: index 0 is male and index 1 is female; the two circle controls
        /// and their tap handlers rely on this order.
        /// </summary>
        List<ItemCheckBox> LSTsex;

        /// <summary>
        /// True once a sex is known, either from the profile or from a tap; CheckValid keeps the
        /// button grey until then.
        /// </summary>
        bool sexSelect = false;
        List<ProductRecommendationModel> Datas;
        /// <summary>
        /// Request model passed on to educationSearch; SEX, the ages, PRODUCT_GROUP and PLAN_IDs
        /// are written into it here.
        /// </summary>
        V_CAL_PREM_MODEL Data;
        public education(V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(
                            On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);


            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "GuaranteeForFamily", this, true, false, true);
            BindingContext = TabMenuModel;
             
            Data = new V_CAL_PREM_MODEL();
            Data = _data; 
            // The profile may be null, in which case the age entry stays empty and neither sex is
            // preselected.
            FactorCustomerResult getAge_Sex = publicClassApi.GetCustomerAgeAsync();

            if (getAge_Sex != null)
            {
                entryAge.Text = $"{getAge_Sex.currentAge} ปี";
            }
            // Only Android tablets get the wider margins and larger fonts; every other device
            // keeps the sizes set in XAML.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android" && Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
            {
                grid1.Margin = new Thickness(80, 20, 80, 20);
                lbTitle.FontSize = 36;
                entryChild_Age.FontSize = 25;
                entryAge.FontSize = 25;
                sex.FontSize = 25;
                lb1.FontSize = 25;
                lb2.FontSize = 25;
                btn.FontSize = 35;
            }
            lbTitle.Text = "กรุณากรอกข้อมูลเพื่อค้นหา\nแบบประกันที่แนะนำ".Replace("\n", Environment.NewLine);


            // Focus strips the suffix and unfocus adds it back, so the value is typed as a plain
            // number but shown with its unit.
            entryAge.Focused += EntryAge_Focused;
            entryAge.Unfocused += EntryAge_Unfocused;
            entryAge.TextChanged += EntryAge_TextChanged;
            entryChild_Age.Focused += EntryChild_Age_Focused;
            entryChild_Age.Unfocused += EntryChild_Age_Unfocused;
            entryChild_Age.TextChanged += EntryChild_Age_TextChanged;

            LSTsex = new List<ItemCheckBox>();

            // Only the two recognised values preselect a circle and set Data.SEX; any other value
            // leaves both circles clear and sexSelect false.
            if (getAge_Sex != null && (getAge_Sex.sex == "ชาย" || getAge_Sex.sex == "หญิง"))
            {
                if (getAge_Sex.sex == "ชาย")
                {
                    Data.SEX = "M";
                }
                if (getAge_Sex.sex == "หญิง")
                {
                    Data.SEX = "F";
                }
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "ชาย",
                    FLAG = getAge_Sex.sex == "ชาย" ? true : false
                });
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "หญิง",
                    FLAG = getAge_Sex.sex == "หญิง" ? true : false
                });
                sexSelect = true;
            }
            else
            {
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "ชาย",
                    FLAG = false
                });
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "หญิง",
                    FLAG = false
                });
            }
            CheckSexMale.ItemValue = LSTsex[0];
            CheckSexFemale.ItemValue = LSTsex[1];

            // Acts only if the male item's FLAG reads true when tapped. It then clears the female
            // flag and clears and re-sets the female control's ItemValue. Setting the same
            // instance again would not count as a change, so the clear step is what lets the
            // control pick up the new flag. Finally it revalidates the form.
            CheckSexMale.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
            {
                if (LSTsex[0].FLAG)
                {
                    LSTsex[1].FLAG = false;

                    CheckSexFemale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    CheckSexFemale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[1]);
                    sexSelect = true;
                    Data.SEX = "M";
                    CheckValid();
                }

            }) });

            // Mirror of the male handler, with the indexes and the SEX code swapped.
            CheckSexFemale.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                if (LSTsex[1].FLAG)
                {
                    LSTsex[0].FLAG = false;

                    CheckSexMale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    CheckSexMale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
                    sexSelect = true;
                    Data.SEX = "F";
                    CheckValid();
                }
            }) });

            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;

                        // The button colour doubles as its enabled state: only the exact blue that
                        // CheckValid sets lets the search run.
                        if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                        {
                            await PopupExtension.ShowLoading();
                            FlagClick = true;
                            
                            // A blank user id is sent as null rather than as an empty string.
                            Data.NAME_ID = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null;
                            // The suffix is removed before conversion because the entry normally
                            // shows text such as "35 ปี" after losing focus.
                            Data.AGE = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                            Data.CHILD_AGE = PublicClassConvert.ChangeToNumeric(entryChild_Age.Text.Replace(" ปี", ""));
                            Data.PRODUCT_GROUP = "EDU";


                            try
                            {
                                //Call API Search
                                var jsonData = await publicClassApi.GetDataApiAsync($"{publicClassApi.UrlApiEddy}api/v1/productrecommendation/list/5/0,1000");

                                if (jsonData != null)
                                {
                                    Datas = new List<ProductRecommendationModel>();
                                    Datas = JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(jsonData.ToString());

                                    // PLAN_IDs is rebuilt on each search from the returned items,
                                    // in the order they came back.
                                    Data.PLAN_IDs = new List<string>();
                                    foreach (var item in Datas)
                                    {
                                        Data.PLAN_IDs.Add(item.PlanID);
                                    }

                                    await Navigation.PushAsync(new educationSearch(Datas, Data));
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                                }

                            }
                            catch (Exception e)
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + e.Message, "OK");
                            }
                            finally
                            {
                                // Runs after success, after a failed connection and after an
                                // exception, so the loading popup is always dismissed.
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
        /// The button turns blue only when both entries are non-blank, a sex is chosen and both
        /// ages convert to non-zero numbers. For example, a child age of "8 ปี", a parent age of
        /// "35 ปี" and one circle selected give blue. If either age converts to 0, the button stays
        /// grey.
        /// </summary>
        public async void CheckValid()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(entryChild_Age.Text)
                    && !string.IsNullOrWhiteSpace(entryAge.Text)
                    && sexSelect)
                {
                    long age_parent = 0;
                    long age_child = 0;

                    age_child = PublicClassConvert.ChangeToNumeric(entryChild_Age.Text.Replace(" ปี", ""));
                    age_parent = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));

                    if (age_child != 0 && age_parent != 0)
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
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "ตกลง");
            }
        }

        /// <summary>
        /// Reformats the text through TextCommaInt only while it has no suffix. Text that Unfocused
        /// has just suffixed is left as it is; otherwise the suffix would be reformatted away.
        /// </summary>
        private void EntryChild_Age_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry t = (Entry)sender;
            if (!t.Text.Contains("ปี"))
            {
                t.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }
        /// <summary>
        /// Removes the suffix on focus so the user edits only the number.
        /// </summary>
        private void EntryChild_Age_Focused(object sender, FocusEventArgs e)
        {
            Entry t = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(t.Text))
            {
                t.Text = t.Text.Replace(" ปี", "");
            }
        }
        /// <summary>
        /// Same rule as the child-age handler, applied to the parent age.
        /// </summary>
        private void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry t = (Entry)sender;
            if (!t.Text.Contains("ปี"))
            {
                t.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }
        private void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            Entry t = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(t.Text))
            {
                t.Text = t.Text.Replace(" ปี", "");
            }
        }

        /// <summary>
        /// Adds the suffix only to non-blank text, then revalidates in both branches, so clearing
        /// an entry turns the button grey.
        /// </summary>
        private void EntryChild_Age_Unfocused(object sender, FocusEventArgs e)
        {
            Entry t = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(t.Text))
            {
                t.Text = t.Text + " ปี";
                CheckValid();
            }
            else
            {
                t.Text = t.Text;
                CheckValid();
            }

        }

        /// <summary>
        /// Same as the child-age unfocus handler, applied to the parent age.
        /// </summary>
        private void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            Entry t = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(t.Text))
            {
                t.Text = t.Text + " ปี";
                CheckValid();
            }
            else
            {
                t.Text = t.Text;
                CheckValid();
            }

        }
    }
}
