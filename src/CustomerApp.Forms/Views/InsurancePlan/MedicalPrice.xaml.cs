/*
 * Lets the user enter an age, pick a sex and choose a room rate, then fetches a product list and
 * opens a search page with those inputs. The constructor prefills age and sex from stored customer
 * data, wires the entry, tap and picker handlers, and writes each choice into the shared thisData
 * object. OnAppearing loads room rates into the picker when a connection is present. Each input
 * handler calls CheckValid, which marks the search button ready by changing its background color,
 * and the search tap reads that same color to decide whether to go on.
 */
using CustomerApp.Utilitys.Extensions;
using System;
using System.Collections.Generic;
using System.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomerApp.PublicClass;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Controller;
using CustomerApp.Model;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using CustomerApp.Controls;

namespace CustomerApp.Views.InsurancePlan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalPrice : ContentPage
    {
        
        /// <summary>
        /// Guards the search tap so that a second tap is ignored while one is being handled.
        /// </summary>
        bool FlagClick = true;
        private List<ItemCheckBox> LSTsex;
        /// <summary>
        /// Becomes true once a sex is known, either from the stored customer data or from a tap;
        /// CheckValid requires it.
        /// </summary>
        bool sexTicked = false;
        /// <summary>
        /// Product list from the last search, handed to the search page.
        /// </summary>
        private List<ProductRecommendationModel> Data;
        /// <summary>
        /// Request model filled piece by piece (sex, room rate, age, user id, plan ids) and passed
        /// whole to the search page.
        /// </summary>
        V_CAL_PREM_MODEL thisData = new V_CAL_PREM_MODEL();
        /// <summary>
        /// Room rates built by LoadData, bound to the picker and passed on with the search.
        /// </summary>
        private List<RATE_MODEL> RoomData;
        /// <summary>
        /// Current picker selection; it stays null until the user picks a room.
        /// </summary>
        private RATE_MODEL RoomSelec;
        #region Constructor
        public MedicalPrice(V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            // Builds the responsive tab menu for this page, and the result becomes the binding
            // context.
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "MedicalPrice", this, true);
            BindingContext = TabMenuModel;
            thisData = _data;
            // Stored customer data, which may be null; in that case age stays blank and both sex
            // boxes start unticked.
            var dataAge = PublicClass.publicClassApi.GetCustomerAgeAsync();
            if (dataAge != null)
            {
                // Age is shown with the " ปี" suffix, which the focus handler strips, the unfocus
                // handler restores and every numeric read removes first.
                entryAge.Text = string.Format("{0} ปี", dataAge.currentAge);
            }
            // Only tablets get size tweaks on Android, while on iOS phones and tablets each get
            // their own dropdown margin.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    grid1.Margin = new Thickness(80, 20, 80, 20);
                    lbTitle.FontSize = 36;
                    dropdown.Margin = new Thickness(0, -6, 0, -6);
                    roomprice.FontSize = 25;
                    entryAge.FontSize = 25;
                    sex.FontSize = 25;
                    btn.FontSize = 35;
                }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    dropdown.Margin = new Thickness(0, 5, 0, 5);
                }
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    dropdown.Margin = new Thickness(0, 10, 0, 10);
                    roomprice.FontSize = 20;
                }
            }


            //ชายหญิง
            entryAge.Focused += EntryAge_Focused;
            entryAge.TextChanged += EntryAge_TextChanged;
            entryAge.Unfocused += EntryAge_Unfocused;
            LSTsex = new List<ItemCheckBox>();
            // Only the two known labels preset the sex, so any other value leaves both boxes
            // unticked and sexTicked false.
            if (dataAge != null && (dataAge.sex == "ชาย" || dataAge.sex == "หญิง"))
            {
                if(dataAge.sex == "ชาย")
                {
                    thisData.SEX = "M";
                }
                if (dataAge.sex == "หญิง")
                {
                    thisData.SEX = "F";
                }
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "ชาย",
                    FLAG = dataAge.sex == "ชาย" ? true : false,
                });
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "หญิง",
                    FLAG = dataAge.sex == "หญิง" ? true : false,
                });
                sexTicked = true;
            }
            else
            {
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "ชาย",
                    FLAG = false,
                });
                LSTsex.Add(new ItemCheckBox()
                {
                    Text = "หญิง",
                    FLAG = false,
                });
            }
            // LSTsex[0] is the item mapped to "M" and LSTsex[1] the item mapped to "F"; the tap
            // handlers below rely on these indexes.
            CheckSexMale.ItemValue = LSTsex[0];
            CheckSexFemale.ItemValue = LSTsex[1];
            //CheckSexMale 
            CheckSexMale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
            CheckSexMale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
            CheckSexMale.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => { 
                    // Acts only when the tapped item's FLAG is true, then unflags the other item
                    // and reassigns it to its control so that just one sex shows as ticked.
                    if(LSTsex[0].FLAG == true)
                    {
                        LSTsex[1].FLAG = false;
                        CheckSexFemale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexFemale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[1]);
                        sexTicked = true;
                        thisData.SEX = "M";
                        CheckValid();
                    }
                })
            });

            //CheckSexFemale 
            CheckSexFemale.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    // Same as the male handler with the indexes swapped, recording "F".
                    if (LSTsex[1].FLAG == true)
                    {
                        LSTsex[0].FLAG = false;
                        CheckSexMale.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckSexMale.SetValue(CustomCheckBoxCircle.ItemValueProperty, LSTsex[0]);
                        sexTicked = true;
                        thisData.SEX = "F";
                        CheckValid();
                    }
                })
            });

            btnSearch.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        // The button color is the only record of validity, because CheckValid sets
                        // this color only when age, sex and room are all valid; any other color
                        // shows a warning instead.
                        if (btnSearch.BackgroundColor == Color.FromHex("#0057a8"))
                        {
                            FlagClick = true;
                            // A blank user id is sent as null rather than as an empty string.
                            thisData.NAME_ID = !string.IsNullOrWhiteSpace(UserId.MyProperty) ? UserId.MyProperty : null;
                            // Age text such as "35 ปี" becomes "35" and then 35.
                            thisData.AGE = PublicClass.PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี",""));
                            thisData.PRODUCT_GROUP = "HEA";

                            try
                            {
                                await PopupExtension.ShowLoading();
                                // Fetches the product recommendation list from a fixed path, and a
                                // null result shows a connection alert instead of navigating.
                                JsonValue jsonData = await PublicClass.publicClassApi.GetDataApiAsync(PublicClass.publicClassApi.UrlApiEddy + "api/v1/productrecommendation/list/8/0,1000");
                                if (jsonData != null)
                                {
                                    Data = new List<ProductRecommendationModel>();
                                    Data = JsonConvert.DeserializeObject<List<ProductRecommendationModel>>(jsonData.ToString());
                                    // PLAN_IDs gets a new list with one id per returned product,
                                    // in response order, replacing any list from an earlier
                                    // search.
                                    thisData.PLAN_IDs = new List<string>();
                                    foreach (ProductRecommendationModel item in Data)
                                    {
                                        thisData.PLAN_IDs.Add(item.PlanID);
                                    }

                                    // The search page receives the products, the chosen room, the
                                    // full room list and the filled request model.
                                    await Navigation.PushAsync(new MedicalPriceSearch(Data, RoomSelec, RoomData, thisData));
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                                }
                            }
                            catch (Exception _ex)
                            {
                                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + _ex.Message, "OK");
                            }
                            finally
                            {
                                // Hides the loading popup whether navigation succeeded, failed or
                                // threw.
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
            roomprice.SelectedIndexChanged += Roomprice_SelectedIndexChanged;
        }

        private void EntryAge_Focused(object sender, FocusEventArgs e)
        {
            var een = sender as Entry;
            // Strips the suffix so the user edits the bare number.
            if (!string.IsNullOrWhiteSpace(een.Text))
            {
                een.Text = een.Text.Replace(" ปี", "");
            }
        }

        private void EntryAge_Unfocused(object sender, FocusEventArgs e)
        {
            var een = sender as Entry;
            // Blank text gets no suffix, so CheckValid then sees empty text and keeps the button
            // in the disabled color.
            if (!string.IsNullOrWhiteSpace(een.Text))
            {
                een.Text = een.Text+ " ปี";
                CheckValid();
            }
            else
            {
                een.Text = een.Text;
                CheckValid();
            }
        }

        private void EntryAge_TextChanged(object sender, TextChangedEventArgs e)
        {
            var een = sender as Entry;
            // Reformatting runs only while the suffix is absent, so the text written by the
            // unfocus handler is left alone.
            if (!een.Text.Contains("ปี"))
            {
                een.Text = PublicClassConvert.TextCommaInt(e.NewTextValue);
            }
        }

        /// <summary>
        /// Recomputes button readiness from the current age text, sex flag and room selection, and
        /// is called after every input change.
        /// </summary>
        public async void CheckValid()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(entryAge.Text) && sexTicked == true && roomprice.SelectedItem != null)
                {
                    // For example, "0 ปี" parses to 0 and keeps the disabled color, while "35 ปี"
                    // parses to 35 and enables the button.
                    var Age = PublicClassConvert.ChangeToNumeric(entryAge.Text.Replace(" ปี",""));
                    if (Age != 0)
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
        
        private void Roomprice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection leaves the previous ROOM_RATE in thisData, but RoomSelec becomes
            // null and CheckValid disables the button.
            var een = sender as Picker;
            var dataroom = roomprice.SelectedItem as RATE_MODEL;
            RoomSelec = new RATE_MODEL();
            RoomSelec = dataroom;
            if (dataroom != null)
                thisData.ROOM_RATE = dataroom.RATE_VALUE;
            CheckValid();
        }

        #endregion
        #region OnAppearing
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Connectivity is checked each time the page appears; when offline, the internet popup
            // is shown and loading is skipped.
            if (publicClassApi.CheckConnect() == false)
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage(), true);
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
                // Requests rates only while the picker is empty, so returning to this page does
                // not refetch them or reset the selection.
                if(roomprice.Items.Count == 0)
                {
                    // Posts an empty body to the room-rate endpoint and parses the reply as a JSON
                    // object.
                    string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetRoomRate/", "");
                    JObject jsonDoc = JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // The status is compared as text, because a JSON true converts to the
                        // string "True".
                        if (jsonDoc["status"].ToString() == "True")
                        {
                            if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                            {
                                // This local Data is separate from the product list field and
                                // holds the room-rate response.
                                var Data = new V_ROOM_RATE_MODEL();
                                Data = JsonConvert.DeserializeObject<V_ROOM_RATE_MODEL>(jsonDoc["output"].ToString());
                                RoomData = new List<RATE_MODEL>();
                                // Each raw rate value is wrapped in a RATE_MODEL so the picker can
                                // bind it.
                                foreach (var item in Data.ROOM_RATE)
                                {
                                    RoomData.Add(new RATE_MODEL {
                                      RATE_VALUE = item,
                                    });
                                }
                                // The picker is bound only when the inner result reports success;
                                // resetting ItemsSource to null first forces a rebind.
                                if (Data.ProcessResult.Successed)
                                {
                                    roomprice.ItemsSource = null;
                                    roomprice.ItemsSource = RoomData;
                                   
                                }
                                else
                                {
                                    await DisplayAlert("Alert", Data.ProcessResult.ErrorMessage, "OK");
                                    await Navigation.PopAsync(false);
                                }
                            }
                        }
                        else
                        {
                            // A false status shows the textError message and closes the page.
                            await DisplayAlert("Alert", "เกิดข้อผิดพลาด" + jsonDoc["textError"].ToString(), "OK");
                            await Navigation.PopAsync(false);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure or a missing key, shows the connection
                // alert and closes the page.
                await DisplayAlert("Alert", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
                await Navigation.PopAsync(false);
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        #endregion
    }
}
