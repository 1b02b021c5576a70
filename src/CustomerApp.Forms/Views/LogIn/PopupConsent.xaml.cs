/*
 * Shows a consent popup where the signed-in customer can accept or decline up to two consent
 * types, CT03 and CT04, and sends the choice to a remote service. The constructor shows a tick row
 * and a detail link for each consent in the passed list whose FLAG is "N". It also wires tap
 * handlers so that the Confirm button is enabled only while at least one of confirm1 and confirm2
 * is ticked. Confirm_Clicked sends the ticked state of the shown rows only, while
 * UnConfirm1_Clicked always sends "N" for both types. Both handlers parse the same JSON reply,
 * then choose where to navigate from the global ExFlag, the page name passed in and the popup
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.LogIn
{
    public partial class PopupConsent : PopupPage
    {

        /// <summary>
        /// Cleared while the back command awaits its navigation, so further back taps during that
        /// time are ignored. It is set true again once the pops finish.
        /// </summary>
        bool FlagClick = true;
        /// <summary>
        /// A new Command is built on each read of this property. It pushes a LandingPageBanner for
        /// whatever URL string is given as the command parameter.
        /// </summary>
        public ICommand ClickCommand => new Command<string>((url) =>
        {
            Navigation.PushAsync(new LandingPageBanner(url));
        });
        string _NamePage = "";
        string _ExFlag = "";
        /// <summary>
        /// Starts true, so on platforms other than Android, where no permission check runs, the
        /// call goes ahead.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Record which consent rows the constructor made visible. Confirm_Clicked uses them to
        /// include only those consent types in the request.
        /// </summary>
        bool Flagrow1 = false;
        bool Flagrow2 = false;

        public PopupConsent(int Ty, string NamePag, string ExFlag, List<Model.ConsentModel> list_Consent)
        {
            InitializeComponent();
            TabMenuModel = Controller.MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "PopupConsent", this, false, false, false);
            // The menu is built through the shared controller first, so the home button can be
            // hidden and the back command replaced on the model it returns.
            TabMenuModel.ShowHomeBtn = false;

            _ExFlag = ExFlag;
            _NamePage = NamePag;
            TabMenuModel.BackCommand = new Command(async () =>
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    
                    // With Ty 0 and an empty page name, the page under the popup is popped without
                    // animation before all popups are cleared. With Ty 0 and a page name, only the
                    // popups are cleared. Any other Ty closes just this popup.
                    if (Ty == 0)
                    {
                        if (_NamePage == "")
                            await Navigation.PopAsync(false);

                        await Navigation.PopAllPopupAsync(true);
                    }
                    else
                    {
                        await Navigation.PopPopupAsync(true);
                    }
                            
                    FlagClick = true;


                }
            });

            var labelCall = new TapGestureRecognizer();
            labelCall.Tapped += BtnCallPhone_Clicked;
            LbCall.GestureRecognizers.Add(labelCall);


            // Only CT03 and CT04 entries with FLAG "N" make a row visible. Entries with other
            // types or flags are skipped, so a list with none of them leaves both rows and both
            // Flagrow fields unset here.
            foreach (var item in list_Consent)
            {
                if (item.CONSENT_TYPE == "CT03")
                {
                    if (item.FLAG == "N")
                    {
                        rowConfirm1.IsVisible = true;
                        Flagrow1 = true;
                        detailConsent1.IsVisible = true;
                    }


                }

                if (item.CONSENT_TYPE == "CT04")
                {
                    if (item.FLAG == "N")
                    {
                        rowConfirm2.IsVisible = true;
                        Flagrow2 = true;
                        detailConsent2.IsVisible = true;
                    }


                }
            }
            // Opens the web page through Device.OpenUri, which hands it to the device rather than
            // showing it inside the app.
            Cons.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Device.OpenUri(new Uri("https://www.company.example/th/About/Child/68"));
                        FlagClick = true;
                    }

                })
            });

            // Both tap handlers read the current ItemValue of both checkboxes and recompute the
            // Confirm state. Example: confirm1 false and confirm2 false gives a disabled button
            // with white background and text. Any true gives an enabled blue button.
            confirm2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    CustomerApp.Model.ItemFavorite check2 = confirm2.ItemValue as Model.ItemFavorite;
                    CustomerApp.Model.ItemFavorite check1 = confirm1.ItemValue as Model.ItemFavorite;
                    if (check2.FLAG == false && check1.FLAG == false)
                    {
                        Confirm.IsEnabled = false;
                        Confirm.BackgroundColor = Color.White;
                        Confirm.TextColor = Color.White;
                    }
                    else
                    {
                        Confirm.IsEnabled = true;
                        Confirm.BackgroundColor = Color.FromHex("#0057a8");
                        Confirm.TextColor = Color.White;
                    }
                })
            });

            confirm1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    CustomerApp.Model.ItemFavorite check1 = confirm1.ItemValue as Model.ItemFavorite;
                    CustomerApp.Model.ItemFavorite check2 = confirm2.ItemValue as Model.ItemFavorite;
                    if (check1.FLAG == false && check2.FLAG == false)
                    {
                        Confirm.IsEnabled = false;
                        Confirm.BackgroundColor = Color.White;
                        Confirm.TextColor = Color.White;
                    }
                    else
                    {
                        Confirm.IsEnabled = true;
                        Confirm.BackgroundColor = Color.FromHex("#0057a8");
                        Confirm.TextColor = Color.White;
                    }
                })
            });

            // Each checkbox starts with an unticked ItemFavorite, so the tap handlers and
            // Confirm_Clicked always have an object to cast and read FLAG from.
            confirm1.ItemValue = new Model.ItemFavorite { FLAG = false, DESCRIPTION = "" };
            confirm2.ItemValue = new Model.ItemFavorite { FLAG = false, DESCRIPTION = "" };

            confirm1.ItemValue = new Model.ItemFavorite { FLAG = false, DESCRIPTION = "" };
            confirm2.ItemValue = new Model.ItemFavorite { FLAG = false, DESCRIPTION = "" };


        }

        /// <summary>
        /// Converts the stored number string and does nothing if the result is blank. On Android
        /// the phone permission is checked on every tap and the result overwrites permisStatus. The
        /// call is placed only if an IDialer implementation is registered with DependencyService.
        /// </summary>
        private async void BtnCallPhone_Clicked(object sender, EventArgs e)
        {

            string tel = PhonewordTranslator.ToNumber("021234567");
            if (!string.IsNullOrWhiteSpace(tel))
            {
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    permisStatus = await PublicClass.CheckAllowPermissions.CheckStatus(Permission.Phone);

                }
                if (permisStatus)
                {
                    IDialer dialer = DependencyService.Get<IDialer>();
                    if (dialer != null)
                        dialer.makeCall(tel);
                }
            }
        }

        /// <summary>
        /// Opens the detail popup for the first consent. Any failure while pushing it is shown as a
        /// generic alert instead of being thrown.
        /// </summary>
        private async void ShowDetail1_Clicked(object sender, EventArgs e)
        {
            try
            {
                var popPage = new PopupConsentDetail("1");
                await Navigation.PushPopupAsync(popPage);
            }
            catch
            {
                await DisplayAlert("แจ้งเตือน", "error", "OK");
            }
        }

        /// <summary>
        /// Same as ShowDetail1_Clicked, but passes "2" so the detail popup is for the second
        /// consent.
        /// </summary>
        private async void ShowDetail2_Clicked(object sender, EventArgs e)
        {
            try
            {
                var popPage = new PopupConsentDetail("2");
                await Navigation.PushPopupAsync(popPage);
            }
            catch
            {
                await DisplayAlert("แจ้งเตือน", "error", "OK");
            }
        }

        /// <summary>
        /// Submits the customer's ticked choices. The loading popup shown first is always hidden
        /// again in finally, whatever path the method takes.
        /// </summary>
        private async void Confirm_Clicked(object sender, EventArgs e)
        {
            try
            {

                await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();
                List<CustomerApp.Model.ConsentModel> pdpa_list = new List<CustomerApp.Model.ConsentModel>();
                CustomerApp.Model.ItemFavorite check2 = confirm2.ItemValue as Model.ItemFavorite;
                CustomerApp.Model.ItemFavorite check1 = confirm1.ItemValue as Model.ItemFavorite;
                // A row that was never shown is left out of the request entirely. Example: if only
                // the CT04 row was shown and confirm2 is ticked, Consents holds the single entry
                // {CT04, "Y"}.
                if (Flagrow1)
                {
                    CustomerApp.Model.ConsentModel data = new Model.ConsentModel();
                    data.CONSENT_TYPE = "CT03";
                    data.FLAG = check1.FLAG == true ? "Y" : "N";
                    pdpa_list.Add(data);
                    data = null;
                }
                if (Flagrow2)
                {
                    CustomerApp.Model.ConsentModel data = new Model.ConsentModel();
                    data.CONSENT_TYPE = "CT04";
                    data.FLAG = check2.FLAG == true ? "Y" : "N";
                    pdpa_list.Add(data);
                    data = null;
                }

                CustomerApp.Model.ConsentModel[] list_Consent = pdpa_list.ToArray();

                // The request body carries the global user id, the fixed channel "MB" and the
                // consents array.
                var myContent = new
                {
                    CustomerId = CustomerApp.PublicClass.UserId.MyProperty,
                    CHANNEL = "MB",
                    Consents = list_Consent
                };
                var checklog2 = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(
                                          CustomerApp.PublicClass.publicClassApi.UrlApiHappyService,
                                          "lornevia/AddCustomerConsentInfo/", myContent);
                
                string aContext =  checklog2;
                // The reply is accepted only if status reads "True" and the output field, itself a
                // JSON string that is parsed a second time, has Successed "True". Any other status
                // does nothing and shows no alert. A missing key makes the Newtonsoft indexer
                // return null, so ToString throws and the catch shows the generic alert.
                var contentJo = JObject.Parse(aContext);
                if (contentJo != null)
                {
                    if (contentJo["status"].ToString() == "True")
                    {
                        JToken output = JToken.Parse(contentJo["output"].ToString());
                        if (output != null)
                        {
                            string Successed = output["Successed"].ToString();
                            if (Successed == "True")
                            {
                                // Navigation is decided by the global ExFlag, not the _ExFlag
                                // stored from the constructor. A value of "1" is reset to "0"
                                // before all popups close and login navigation targets
                                // "SettingPage".
                                if (CustomerApp.PublicClass.ExFlag.MyProperty == "1")
                                {
                                    CustomerApp.PublicClass.ExFlag.MyProperty = "0";
                                     
                                    await Navigation.PopAllPopupAsync(false);
                                    var publicFun2 = new CustomerApp.PublicClass.FunctionLogin();
                                    await publicFun2.ShowNavigationLoginAsync(Navigation, "SettingPage");
                                }
                                else if (_NamePage != "")
                                {
                                    // "NotiNews" closes only this popup. Any other non-empty name
                                    // is passed on to ShowNavigationLoginAsync as its target.
                                    if (_NamePage == "NotiNews")
                                        await Navigation.PopPopupAsync(false);
                                    else
                                    {
                                        var publicFun2 = new CustomerApp.PublicClass.FunctionLogin();
                                        await publicFun2.ShowNavigationLoginAsync(Navigation, _NamePage);
                                    }

                                }
                                else
                                {
                                    // With no page name, the remaining popups are cleared, but
                                    // only when the popup stack is not empty.
                                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                                    {
                                        await Navigation.PopAllPopupAsync(false);
                                    }
                                }


                            }
                            else
                            {
                                // Shown when the service answered with status True but Successed
                                // was not "True".
                                await DisplayAlert("แจ้งเตือน", "ไม่สามารถบันทึกข้อมูลได้", "OK");
                            }

                        }
                    }

                }
            }
            catch(Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "error", "OK");
            }
            finally
            {
                // Runs on success, failure and exceptions alike, so the loading popup never stays
                // open.
                await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Declines both consents. It sends "N" for CT03 and CT04 whether or not their rows were
        /// shown or ticked, so a customer offered only one type still records both.
        /// </summary>
        private async void UnConfirm1_Clicked(object sender, EventArgs e)
        {
            try
            {

                await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();
                List<CustomerApp.Model.ConsentModel> pdpa_list = new List<CustomerApp.Model.ConsentModel>();
                CustomerApp.Model.ItemFavorite check2 = confirm2.ItemValue as Model.ItemFavorite;
                CustomerApp.Model.ItemFavorite check1 = confirm1.ItemValue as Model.ItemFavorite;

                CustomerApp.Model.ConsentModel data1 = new Model.ConsentModel();
                data1.CONSENT_TYPE = "CT03";
                data1.FLAG = "N";
                pdpa_list.Add(data1);


                CustomerApp.Model.ConsentModel data2 = new Model.ConsentModel();
                data2.CONSENT_TYPE = "CT04";
                data2.FLAG = "N";
                pdpa_list.Add(data2);

                CustomerApp.Model.ConsentModel[] list_Consent = pdpa_list.ToArray();
                var myContent = new
                {
                    CustomerId = CustomerApp.PublicClass.UserId.MyProperty,
                    CHANNEL = "MB",
                    Consents = list_Consent
                };
                var checklog2 = await CustomerApp.PublicClass.publicClassApi.PostDataApiAsync2(
                                          CustomerApp.PublicClass.publicClassApi.UrlApiHappyService,
                                          "lornevia/AddCustomerConsentInfo/", myContent);

                // Reply checks and the navigation after success match Confirm_Clicked step for
                // step, so a change to one should be made in the other as well.
                string aContext = checklog2;
                        var contentJo = JObject.Parse(aContext);
                        if (contentJo != null)
                        {
                        if (contentJo["status"].ToString() == "True")
                        {
                            JToken output = JToken.Parse(contentJo["output"].ToString());
                            if (output != null)
                            {
                                string Successed = output["Successed"].ToString();
                                if (Successed == "True")
                                {
                                    if (CustomerApp.PublicClass.ExFlag.MyProperty == "1")
                                    {
                                        CustomerApp.PublicClass.ExFlag.MyProperty = "0";

                                        await Navigation.PopAllPopupAsync(false);
                                        var publicFun2 = new CustomerApp.PublicClass.FunctionLogin();
                                        await publicFun2.ShowNavigationLoginAsync(Navigation, "SettingPage");
                                    }
                                    else if (_NamePage != "")
                                    {
                                        if (_NamePage == "NotiNews")
                                            await Navigation.PopPopupAsync(false);
                                        else
                                        {
                                            var publicFun2 = new CustomerApp.PublicClass.FunctionLogin();
                                            await publicFun2.ShowNavigationLoginAsync(Navigation, _NamePage);
                                        }

                                    }
                                    else
                                    {
                                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                                        {
                                            await Navigation.PopAllPopupAsync(false);
                                        }
                                    }


                                }
                                else
                                {
                                    await DisplayAlert("แจ้งเตือน", "ไม่สามารถบันทึกข้อมูลได้", "OK");
                                }

                            }
                        }
                        }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", "error", "OK");
            }
            finally
            {
                // Hides the loading popup on every path, matching the ShowLoading at the start of
                // this method.
                await CustomerApp.Utilitys.Extensions.PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Shows the same web page inside the app through LandingPageBanner, unlike the Cons tap,
        /// which passes it to Device.OpenUri.
        /// </summary>
        private async void Con_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LandingPageBanner("https://www.company.example/th/About/Child/68"));
        }



    }
}
