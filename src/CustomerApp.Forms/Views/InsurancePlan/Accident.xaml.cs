/*
 * Lets the user enter an age, pick an occupation group and occupation, and answer a yes/no
 * question, then fetches accident product recommendations and opens the results page. The
 * constructor lays out the page, wires the age, checkbox, picker and search handlers, and takes a
 * V_CAL_PREM_MODEL that every handler fills in place. OnAppearing loads the occupation list once,
 * grouping it for the first picker, whose choice fills the second picker. Each input change calls
 * CheckValid, which recolors the search button. The search handler reads that color to decide
 * whether to call the recommendation API and push AccidentSearch with the list and the filled
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;
using CustomerApp.PublicClass;
using CustomerApp.Model;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Controller;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Accident : ContentPage
    {
        /// <summary>
        /// Guards the search tap so a second tap is ignored while one is still being handled.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// Holds the two checkbox items: index 0 is bound to CheckNo and index 1 to CheckYes.
        /// </summary>
        private List<ItemCheckBox> LSTbool;
        /// <summary>
        /// Becomes true once either checkbox has been answered, and is never reset; CheckValid
        /// requires it.
        /// </summary>
        private bool YesNo = false;
        /// <summary>
        /// Holds the recommendation list from the last successful search, which is passed to
        /// AccidentSearch.
        /// </summary>
        private List<ProductRecommendationModel> Datas;
        /// <summary>
        /// Holds the deserialized occupation response from LoadData.
        /// </summary>
        private V_OCC_OUTPUT_MODEL Data;

        /// <summary>
        /// Holds the request model shared by every handler, which fills its fields as the user
        /// answers before it is handed to AccidentSearch.
        /// </summary>
        private V_CAL_PREM_MODEL thisData;

        /// <summary>
        /// The caller's model is kept by reference, so the fields set here are visible to whoever
        /// holds the same instance.
        /// </summary>
        public Accident(V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // The menu model returned here also becomes the page's BindingContext.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "Acident", this, true, false, false);
            BindingContext = TabMenuModel;

            thisData = new V_CAL_PREM_MODEL();
            thisData = _data;
            // When the customer lookup returns a value, its currentAge pre-fills the age entry in
            // the same " ปี" suffixed form that the unfocus handler produces.
            var fCus = publicClassApi.GetCustomerAgeAsync();
            if (fCus != null)
            {
                entryAge.Text = string.Format("{0} ปี", fCus.currentAge);
            }

            // These are layout tweaks for each platform and device kind; they change only margins
            // and font sizes.
            if (Device.RuntimePlatform == "Android" && Device.Idiom == TargetIdiom.Tablet)
            {
                grid1.Margin = new Thickness(80, 20, 80, 20);
                lbTitle.FontSize = 36;
                dropdown1.Margin = new Thickness(0, -6, 0, -6);
                dropdown2.Margin = new Thickness(0, -6, 0, -6);
                vocation.FontSize = 25;
                vocationGroup.FontSize = 25;
                lb1.FontSize = 25;
                entryAge.FontSize = 25;
                btn.FontSize = 35;
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                dropdown1.Margin = new Thickness(0, 5, 0, 5);
                dropdown2.Margin = new Thickness(0, 5, 0, 5);
            }
            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet)
            {
                dropdown1.Margin = new Thickness(0, 10, 0, 10);
                dropdown2.Margin = new Thickness(0, 10, 0, 10);
                vocationGroup.FontSize = 20;
                vocation.FontSize = 20;
            }

            // The literal "\n" is swapped for the platform newline so the title wraps the same way
            // on each OS.
            lbTitle.Text = "กรุณากรอกข้อมูลเพื่อค้นหา\nแบบประกันที่แนะนำ".Replace("\n", System.Environment.NewLine);
            // Focus removes the " ปี" suffix for editing, typing reformats the digits, and unfocus
            // puts the suffix back and revalidates.
            entryAge.Focused += EntryAge_Focused;
            entryAge.TextChanged += EntryAge_TextChanged;
            entryAge.Unfocused += EntryAge_Unfocused;

            LSTbool = new List<ItemCheckBox>();
            LSTbool.Add(new ItemCheckBox { Text = "ใช่", FLAG = false });
            LSTbool.Add(new ItemCheckBox { Text = "ไม่ใช่", FLAG = false });
            CheckNo.ItemValue = LSTbool[0];
            CheckYes.ItemValue = LSTbool[1];


            // Acts only if item 0's FLAG is true when the tap is handled. It then clears the other
            // item's FLAG and rebinds CheckYes so that control redraws, records "Y", and
            // revalidates.
            CheckNo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (LSTbool[0].FLAG)
                    {
                        LSTbool[1].FLAG = false;
                        CheckYes.ClearValue(Controls.CustomCheckBoxCircle.ItemValueProperty);
                        CheckYes.SetValue(Controls.CustomCheckBoxCircle.ItemValueProperty, LSTbool[1]);
                        YesNo = true;
                        thisData.MOTORCYCLE_USED = "Y";
                        CheckValid();
                    }
                })
            });
            // Mirrors the CheckNo handler: when item 1's FLAG is true it clears item 0, rebinds
            // CheckNo, records "N" and revalidates.
            CheckYes.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (LSTbool[1].FLAG)
                    {
                        LSTbool[0].FLAG = false;
                        CheckNo.ClearValue(Controls.CustomCheckBoxCircle.ItemValueProperty);
                        CheckNo.SetValue(Controls.CustomCheckBoxCircle.ItemValueProperty, LSTbool[0]);
                        YesNo = true;
                        thisData.MOTORCYCLE_USED = "N";
                        CheckValid();
                    }
                })
            });

            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // The button color set by CheckValid is the only validity flag, so the
                        // enabled hex here must match the one CheckValid assigns.
                        if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                        {
                            await PopupExtension.ShowLoading();
                            FlagClick = true;

                            // A blank user id is sent as null instead of an empty string.
                            thisData.NAME_ID = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null;
                            // Removes the " ปี" suffix before converting, so "30 ปี" gives 30.
                            thisData.AGE = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                            thisData.PRODUCT_GROUP = "ACC";
                            try
                            {
                                // A null response shows a connection alert and stays on the page;
                                // an exception is caught below and its message is shown.
                                var jsonData = await publicClassApi.GetDataApiAsync(publicClassApi.UrlApiDrarelia + "api/v1/productrecommendation/list/14/0,1000");
                                if (jsonData != null)
                                {
                                    Datas = new List<ProductRecommendationModel>();
                                    Datas = JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(jsonData.ToString());
                                    // PLAN_IDs is rebuilt on each search from the returned list,
                                    // so earlier results do not pile up.
                                    thisData.PLAN_IDs = new List<string>();
                                    foreach (var item in Datas)
                                    {
                                        thisData.PLAN_IDs.Add(item.PlanID);
                                    }
                                    await Navigation.PushAsync(new AccidentSearch(Datas, thisData));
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
                                // Runs after success, after a null response and after an
                                // exception, so the loading popup opened above is always closed.
                                await PopupExtension.HideLoading();
                            }
                        }
                        else
                        {
                            // Reached when the button does not have the enabled color, meaning
                            // some required input is missing.
                            await DisplayAlert("แจ้งเตือน", "กรุณากรอกข้อมูลให้ครบ", "ตกลง");
                        }
                        FlagClick = true;
                    }
                })
            });

            vocation.SelectedIndexChanged += vocation_SelectedIndexChanged;
            vocationGroup.SelectedIndexChanged += vocationGroup_SelectedIndexChanged;
        }

        /// <summary>
        /// Replaces the occupation picker's list with the chosen group's OCP_TYPE list. Setting
        /// ItemsSource to null first makes the picker drop its old items and selection.
        /// </summary>
        private void vocationGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = ((Picker)sender);
            var item = vocationGroup.SelectedItem as V_OCCUPATION_GROUP_MODEL;
            vocation.ItemsSource = null;
            vocation.ItemsSource = item.OCP_TYPE;
            if (item != null) thisData.OCP_GROUP = item.OCP_GROUP;
            CheckValid();
        }

        /// <summary>
        /// Copies the chosen occupation's type and class into the model. A null selection, which
        /// happens when the list is reset, leaves the previous values in place.
        /// </summary>
        private void vocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = ((Picker)sender);
            var item2 = vocation.SelectedItem as V_OCCUPATION_MODEL;
            if (item2 != null)
            {
                thisData.OCP_TYPE = item2.OCP_TYPE;
                thisData.OCP_CLASS = item2.OCP_CLASS;                
            }            
            CheckValid();
        }

        /// <summary>
        /// Enables the search button only when the age text is non-blank, a checkbox has been
        /// answered, and both pickers have a selection. The age must also convert to a nonzero
        /// number. For example, "25 ปี" becomes 25 and enables the button, while "0 ปี" disables
        /// it.
        /// </summary>
        private async void CheckValid()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(entryAge.Text) && YesNo && vocation.SelectedItem != null && vocationGroup.SelectedItem != null)
                {
                    var age = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี", ""));
                    if (age != 0)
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
                // Because the method is async void, any failure is shown here instead of escaping
                // to the event that called it.
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด กรุณาลองใหม่อีกครั้ง", "ตกลง");
            }
        }

        #region
        /// <summary>
        /// Removes the suffix so the user edits only digits.
        /// </summary>
        private void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            var entry = ((Entry)sender);
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                entry.Text = entry.Text.Replace(" ปี", "");
            }
        }

        /// <summary>
        /// Adds the suffix back to non-blank text; both branches revalidate, so clearing the age
        /// disables the button.
        /// </summary>
        private void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            var entry = ((Entry)sender);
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
        /// Only text without "ปี" is reformatted, so the suffixed value set on unfocus or at start
        /// passes through unchanged.
        /// </summary>
        private void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = ((Entry)sender);
            if (!entry.Text.Contains("ปี"))
            {
                entry.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }

        /// <summary>
        /// Runs on every appearance, including when returning from AccidentSearch. LoadData's
        /// empty-picker check keeps the occupation list from being fetched again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (Utilitys.Utility.CheckInternetConnection())
            {
                await LoadData();
            }
            else
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
            }
        }

        /// <summary>
        /// Fetches occupations and builds the group list for the first picker. A failed status, a
        /// failed process result or an exception shows an alert and pops this page.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                await PopupExtension.ShowLoading();
                #region
                // Skips the request when the group picker already has items.
                if (vocationGroup.Items.Count == 0)
                {

                    string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetOccupation/", "");
                    JObject jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // The status is compared as the string "True". A non-blank output that is
                        // not "True"-status goes to the error branch, while a "True" status with a
                        // blank output does nothing.
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                Data = new V_OCC_OUTPUT_MODEL();
                                Data = JsonConvert.DeserializeObject<V_OCC_OUTPUT_MODEL>(jsonDoc["output"].ToString());
                                if (Data.ProcessResult.Successed)
                                {
                                    var setListGroup = new List<V_OCCUPATION_GROUP_MODEL>();
                                    // Groups only neighbouring rows that share an OCP_GROUP, so
                                    // the input must arrive ordered by group. For example, groups
                                    // A, A, B, A yield three entries: A with two types, then B,
                                    // then A again.
                                    foreach (var item in Data.V_OCCUPATION_Collection)
                                    {
                                        if (setListGroup.Count > 0)
                                        {
                                            if (setListGroup.Last().OCP_GROUP == item.OCP_GROUP)
                                            {
                                                var newListInGroup = new V_OCCUPATION_MODEL();
                                                newListInGroup = item;
                                                setListGroup.Last().OCP_TYPE.Add(newListInGroup);
                                            }
                                            else
                                            {
                                                var newGroup = new V_OCCUPATION_GROUP_MODEL
                                                {
                                                    OCP_GROUP = item.OCP_GROUP,
                                                    OCP_GROUP_DESC = item.OCP_GROUP_DESC,
                                                    OCP_TYPE = new List<V_OCCUPATION_MODEL> { item }
                                                };
                                                setListGroup.Add(newGroup);
                                            }
                                        }
                                        else
                                        {
                                            var newGroup = new V_OCCUPATION_GROUP_MODEL
                                            {
                                                OCP_GROUP = item.OCP_GROUP,
                                                OCP_GROUP_DESC = item.OCP_GROUP_DESC,
                                                OCP_TYPE = new List<V_OCCUPATION_MODEL> { item }
                                            };
                                            setListGroup.Add(newGroup);
                                        }
                                    }
                                    // Setting the source to null first makes the picker rebuild
                                    // from the new list.
                                    vocationGroup.ItemsSource = null;
                                    vocationGroup.ItemsSource = setListGroup;
                                }
                                else
                                {
                                    // The service's own error message is shown before leaving the
                                    // page.
                                    await DisplayAlert("Alert", Data.ProcessResult.ErrorMessage, "OK");
                                    await Navigation.PopAsync(false);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Appends the response's textError to the alert before leaving the
                            // page.
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                            await Navigation.PopAsync(false);
                            return;
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception in parsing or loading, such as a response that is not JSON, leads
                // to this generic connection message and a pop.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
            }
            finally
            {
                // Closes the loading popup on every path, including the early returns after a pop.
                await PopupExtension.HideLoading();
            }
        }

        #endregion
    }
}
