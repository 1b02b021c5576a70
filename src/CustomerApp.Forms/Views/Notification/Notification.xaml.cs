/*
 * Shows two notification lists, information and notifications, on one page with a tab for each,
 * and lets the user page through them, refresh them, delete from them and open an item.
 * RefreshDataAsync fetches both full lists from GetNotification.AsyncNotification into
 * ListData_Information and ListData_Notification. SelectedInformation or SelectedNotifications
 * then copies the first ten items into the ObservableCollection bound to that tab's list.
 * Scrolling near the end appends the next ten from the full list, and pull-to-refresh or
 * OnAppearing refetches and rebuilds the shown tab. Marking an item as read or deleted goes
 * through UpdateNotiAsync, which posts encrypted fields to the service and reports success as a
 * bool.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notification : ContentPage
    {
        #region "Variable Field"
        IEventTracker eventTracker;
        /// <summary>
        /// Bound collections used as the lists' ItemsSource; they hold only the rows shown so far,
        /// a prefix of the matching ListData_ list.
        /// </summary>
        ObservableCollection<NotificationModel> dataBinding_Information = new ObservableCollection<NotificationModel>();
        ObservableCollection<NotificationModel> dataBinding_Notification = new ObservableCollection<NotificationModel>();

        /// <summary>
        /// One flag shared by both scroll handlers, so only one page append runs at a time across
        /// both lists.
        /// </summary>
        private bool IsBusy = false;
        /// <summary>
        /// Page size: the first load shows this many rows, and each scroll threshold appends up to
        /// this many more.
        /// </summary>
        const int showDataRow = 10;
        /// <summary>
        /// Remembers which tab is active so OnAppearing can rebuild the same tab after refetching.
        /// </summary>
        TypeNotification typeNotification;

        List<CustomerApp.Model.ItemCheckBox> lisItemtCheckNews;
        List<CustomerApp.Model.ItemCheckBox> lisItemtCheckNotifications;

        List<CustomerApp.Controls.CustomMultiCheckBox> listCustomCheckNews = new List<CustomerApp.Controls.CustomMultiCheckBox>();
        List<CustomerApp.Controls.CustomMultiCheckBox> listCustomCheckNotifications = new List<CustomerApp.Controls.CustomMultiCheckBox>();

        /// <summary>
        /// Full lists as last fetched; RefreshDataAsync replaces both, and deletion removes entries
        /// here only when the server confirms.
        /// </summary>
        List<CustomerApp.Model.NotificationModel> ListData_Information = new List<CustomerApp.Model.NotificationModel>();
        List<CustomerApp.Model.NotificationModel> ListData_Notification = new List<CustomerApp.Model.NotificationModel>();
        List<CustomerApp.Model.NotificationModel> delNews_Data = new List<CustomerApp.Model.NotificationModel>();
        List<CustomerApp.Model.NotificationModel> delNoti_Data = new List<CustomerApp.Model.NotificationModel>();

        List<StackLayout> listStkNews0 = new List<StackLayout>();
        List<StackLayout> listStkNews1 = new List<StackLayout>();
        List<StackLayout> listStkNews2 = new List<StackLayout>();
        List<Image> listStkNewsFav = new List<Image>();
        List<StackLayout> listStkNoti0 = new List<StackLayout>();
        List<StackLayout> listStkNoti1 = new List<StackLayout>();
        List<StackLayout> listStkNoti2 = new List<StackLayout>();
        List<Image> listStkNotiFav = new List<Image>();
        #endregion

        #region "Constructor"
        /// <summary>
        /// Passing "Specific" opens on the notifications tab; null or any other value opens on
        /// information.
        /// </summary>
        public Notification(string notiType = null)
        {
            colorLORNEVIACorporateGreen = (Color)Application.Current.Resources["LORNEVIACorporateGreen"];
            colorLORNEVIACorporateBlue = (Color)Application.Current.Resources["LORNEVIACorporateBlue"];
            colorLORNEVIACorporateDarkBlue = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"];
            InitializeComponent();
            eventTracker = DependencyService.Get<IEventTracker>();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            // Returns the toolbar model whose IconSource later decides whether
            // EditTransaction_Clicked enters delete mode or performs the deletion.
            TabMenuModel = MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "Notification", this, true, false, false);

            ResultInformation.ItemsSource = dataBinding_Information;
            ResultNotification.ItemsSource = dataBinding_Notification;

            // The full lists are still empty here, so either call only sets the tab styling and
            // clears the bound collection; data arrives in OnAppearing.
            if (notiType.IsNotNull() && notiType == "Specific")
            {
                SelectedNotifications();
            }
            else
            {
                SelectedInformation();
            }
            Command refreshCommandInformation = new Command(async () =>
            {
                try
                {
                    // Detaches the scroll handler while the full list is replaced, so a threshold
                    // event cannot append rows from a list mid-refresh; the finally block
                    // reattaches it even when the fetch throws.
                    ResultInformation.RemainingItemsThresholdReached -= ListInformation_RemainingItemsThresholdReached;
                    await RefreshDataAsync();
                    // Reselecting rebuilds the bound collection from the new data, resetting the
                    // view to the first page.
                    SelectedInformation();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Alert", ex.Message, "OK");
                }
                finally
                {
                    ResultInformation.RemainingItemsThresholdReached += ListInformation_RemainingItemsThresholdReached;
                }
                // Stops the pull-to-refresh spinner after the handler is reattached, whether or
                // not the refresh succeeded.
                PanelRefresh_Information.IsRefreshing = false;
            });
            PanelRefresh_Information.Command = refreshCommandInformation;
            Command refreshCommandNotification = new Command(async () =>
            {
                try
                {
                    // Same pattern as the information refresh: detach paging, refetch both lists,
                    // rebuild this tab, then reattach.
                    ResultNotification.RemainingItemsThresholdReached -= ListNotification_RemainingItemsThresholdReached;
                    await RefreshDataAsync();
                    SelectedNotifications();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Alert", ex.Message, "OK");
                }
                finally
                {
                    ResultNotification.RemainingItemsThresholdReached += ListNotification_RemainingItemsThresholdReached;
                }
                PanelRefresh_Notification.IsRefreshing = false;
            });
            PanelRefresh_Notification.Command = refreshCommandNotification;


        }
        #endregion

        #region "Logic Method"
        /// <summary>
        /// Activates the information tab: the active tab gets the green background and is disabled
        /// so tapping it again does nothing. Only its refresh panel is visible.
        /// </summary>
        private void SelectedInformation()
        {
            typeNotification = TypeNotification.Information;
            LB_Information.TextColor = colorLORNEVIACorporateDarkBlue;
            LB_Notification.TextColor = Color.White;
            TabInformation.BackgroundColor = colorLORNEVIACorporateGreen;
            TabNotification.BackgroundColor = colorLORNEVIACorporateBlue;
            TabInformation.IsEnabled = false;
            TabNotification.IsEnabled = true;
            PanelRefresh_Information.IsVisible = true;
            PanelRefresh_Notification.IsVisible = false;
            // Loads at most showDataRow items through AddRangeClear, so 23 fetched items show 10
            // at first; an empty or null list clears the view.
            if (ListData_Information != null && ListData_Information.Any())
            {
                dataBinding_Information.AddRangeClear(ListData_Information.Take(showDataRow));
            }
            else
            {
                dataBinding_Information.Clear();
            }
        }

        /// <summary>
        /// Mirror of SelectedInformation for the notifications tab: it swaps the colours, enabled
        /// states and visible panel, then loads the first showDataRow notifications.
        /// </summary>
        private void SelectedNotifications()
        {
            typeNotification = TypeNotification.Notification;
            LB_Information.TextColor = Color.White;
            LB_Notification.TextColor = colorLORNEVIACorporateDarkBlue;
            TabInformation.BackgroundColor = colorLORNEVIACorporateBlue;
            TabNotification.BackgroundColor = colorLORNEVIACorporateGreen;
            TabInformation.IsEnabled = true;
            TabNotification.IsEnabled = false;
            PanelRefresh_Information.IsVisible = false;
            PanelRefresh_Notification.IsVisible = true;
            if (ListData_Notification != null && ListData_Notification.Any())
            {
                dataBinding_Notification.AddRangeClear(ListData_Notification.Take(showDataRow));
            }
            else
            {
                dataBinding_Notification.Clear();
            }
        }
        #endregion

        #region "Global Event"
        /// <summary>
        /// Switches to the information tab under the loading popup and sends two analytics events,
        /// one to the event tracker and one through EventTrackingApiAsync. Any error is shown as an
        /// alert, and the popup is always hidden.
        /// </summary>
        private async void TabInformation_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();
                SelectedInformation();
                eventTracker.SendEvent("notification", Utility.SetFirebaseAnalyticParam("click-notification_tab-ข่าวสารจากเรา", "notification"));
                #region "Analy Track"
                EventTrackingModel myEvent = new EventTrackingModel()
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.notification_news.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                // Not awaited, so the tab switch does not wait on the tracking call.
                publicClassApi.EventTrackingApiAsync(myEvent);
                #endregion
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        private async void TabNotification_Tapped(object sender, EventArgs e)
        {
            try
            {
                // When a passcode check is required, the user is sent to the login flow with
                // "NotiSpecific" and the tab is not switched here; otherwise the notifications tab
                // is shown.
                if (Utility.CheckRequestPasscodeVerify() == true)
                {

                    //Authentication
                    FunctionLogin functionLogin = new FunctionLogin();
                    await functionLogin.ShowNavigationLoginAsync(Navigation, "NotiSpecific");
                }
                else
                {
                    await PopupExtension.ShowLoading();
                    SelectedNotifications();
                }
                // Both analytics events are sent on either branch, including when the user is only
                // sent to login.
                eventTracker.SendEvent("notification", Utility.SetFirebaseAnalyticParam("click-notification_tab-ข้อความแจ้งเตือน", "notification"));
                #region "Analy Track"
                EventTrackingModel myEvent = new EventTrackingModel()
                {
                    Event = TrackEventValue.happy_life_page_view.ToString(),
                    FormFields = new EventPageViewModel()
                    {
                        Menu = TrackMenuValue.notification_message.ToString(),
                        Action = TrackActionValue.click_from_main_menu.ToString()
                    }
                };
                publicClassApi.EventTrackingApiAsync(myEvent);
                #endregion
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        private async void ButtonBack_Clicked(INavigation navigation)
        {
            await Navigation.PopAsync();
        }
        /// <summary>
        /// Acts as a two-step toggle on the toolbar icon. The first press switches the icon to the
        /// trashcan (delete mode). A press while in delete mode deletes the given items after a
        /// connection check and confirmation, then returns to the edit icon.
        /// </summary>
        private async void EditTransaction_Clicked(List<NotificationModel> listDeleleNews, List<NotificationModel> listDeleleNotifications)
        {
            // Compares the string form of the icon source with the one FromFile("trashcan.png")
            // gives in the else branch, which is how delete mode is detected.
            if (TabMenuModel.IconSource.ToString() == "File: trashcan.png")
            {
                if (publicClassApi.CheckConnect())
                {
                    // With nothing selected in either list no dialog appears, but the code still
                    // falls through to leave delete mode.
                    if ((listDeleleNews != null && listDeleleNews.Any()) || (listDeleleNotifications != null && listDeleleNotifications.Any()))
                    {
                        bool resultConfirmDelete = await DisplayAlert("แจ้งเตือน", "ต้องการที่จะลบหรือไม่", "ตกลง", "ยกเลิก");
                        if (resultConfirmDelete)
                        {

                            await PopupExtension.ShowLoading();
                            try
                            {
                                if (listDeleleNews != null && listDeleleNews.Any())
                                {
                                    foreach (var delItem in listDeleleNews)
                                    {
                                        // SingleOrDefault throws if two entries share a NOTI_ID;
                                        // the catch below turns that into an alert and stops the
                                        // remaining deletions.
                                        var selectedDeleteItem = ListData_Information.Where(s => s.NOTI_ID == delItem.NOTI_ID).SingleOrDefault();
                                        if (selectedDeleteItem != null)
                                        {
                                            // Each item is deleted on the server one at a time; it
                                            // leaves the local list only when UpdateNotiAsync
                                            // returns true, so failed items stay visible.
                                            bool resultDelete = await UpdateNotiAsync(selectedDeleteItem.NOTI_ID, "DELE", "Y");
                                            if (resultDelete)
                                            {
                                                ListData_Information.Remove(selectedDeleteItem);
                                            }
                                        }
                                    }
                                }

                                if (listDeleleNotifications != null && listDeleleNotifications.Any())
                                {
                                    foreach (var delItem in listDeleleNotifications)
                                    {
                                        var selectedDeleteItem = ListData_Notification.Where(s => s.NOTI_ID == delItem.NOTI_ID).SingleOrDefault();
                                        if (selectedDeleteItem != null)
                                        {
                                            bool resultDelete = await UpdateNotiAsync(selectedDeleteItem.NOTI_ID, "DELE", "Y");
                                            if (resultDelete)
                                            {
                                                ListData_Notification.Remove(selectedDeleteItem);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
                            }
                            finally
                            {
                                await PopupExtension.HideLoading();
                            }
                        }
                    }
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                }

                // Runs after the delete attempt, offline or not, returning the toolbar to edit
                // mode.
                TabMenuModel.IconSource = ImageSource.FromFile("editIcon.png");
                // Clearing first and then setting the same model makes the bindings re-read
                // IconSource; assigning the same object again alone would not count as a change.
                ClearValue(BindingContextProperty);
                BindingContext = TabMenuModel;
                // Rebuilds the information view from the trimmed list, so it also switches to the
                // information tab even if notifications was active.
                SelectedInformation();
            }
            else
            {
                TabMenuModel.IconSource = ImageSource.FromFile("trashcan.png");
                ClearValue(BindingContextProperty);
                BindingContext = TabMenuModel;
            }
        }

        /// <summary>
        /// Fetches both lists in one call: Item1 becomes the notifications and Item2 the
        /// information list, and the tuple's bool is not used. When the call throws, an alert is
        /// shown and the previous lists stay in place.
        /// </summary>
        private async Task RefreshDataAsync(bool ShowLoading = false)
        {
            try
            {
                // Only OnAppearing asks for the popup; the pull-to-refresh commands pass the
                // default false because the refresh panel shows its own spinner.
                if (ShowLoading)
                {
                    await PopupExtension.ShowLoading();
                }
                Tuple<List<NotificationModel>, List<NotificationModel>, bool> valueTurple = await GetNotification.AsyncNotification();
                ListData_Notification = new List<NotificationModel>();
                ListData_Information = new List<NotificationModel>();
                ListData_Notification = valueTurple.Item1;
                ListData_Information = valueTurple.Item2;
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                if (ShowLoading)
                {
                    await PopupExtension.HideLoading();
                }
            }
        }

        private async void RenderUI_News(List<NotificationModel> dataObjects)
        {
            try
            {
                await PopupExtension.ShowLoading();
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        private async void RenderUI_Notifications(List<NotificationModel> dataObjects)
        {
            try
            {
                await PopupExtension.ShowLoading();
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");

            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }
        /// <summary>
        /// Sends a status change for one notification, for example task "READ" or "DELE" with flag
        /// "Y", and returns true only when every level of the response reports success.
        /// </summary>
        private async Task<bool> UpdateNotiAsync(string NOTI_ID, string _task, string _task_flg)
        {
            try
            {
                // The user token goes as is, while the id, task and flag are each passed through
                // EncryptQueryString before posting.
                V_NOTIFICATION_UPDATE_MODEL paramRequest = new V_NOTIFICATION_UPDATE_MODEL()
                {
                    NAME_ID = Utility.GetCustomerTokenOrNull(),
                    NOTI_ID = publicClassApi.EncryptQueryString(NOTI_ID),
                    TASK = publicClassApi.EncryptQueryString(_task),
                    TASK_FLG = publicClassApi.EncryptQueryString(_task_flg)
                };
                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/UpdateNotiStatus/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    // The status is compared as the exact string "True", and "output" holds a
                    // nested JSON string that is parsed again.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {
                            // A missing key throws here, and like any failure in this method it
                            // ends in the catch and returns false instead of raising.
                            if (resourceSer["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {
                                // Runs the shared notification fetch again after a successful
                                // update, before reporting success.
                                await GetNotification.AsyncNotification();
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Event Override
        /// <summary>
        /// Refetches both lists each time the page appears and rebuilds whichever tab
        /// typeNotification records, returning it to the first page. When offline, it shows the
        /// internet popup instead and keeps the existing data.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (Utility.CheckInternetConnection())
                {
                    await RefreshDataAsync(true);
                    if (typeNotification == TypeNotification.Information)
                    {
                        SelectedInformation();
                    }
                    else
                    {
                        SelectedNotifications();
                    }
                }
                else
                {
                    await PopupExtension.PushPopup(new PopUpInternetPage());
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
        }

        protected override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
        }

        /// <summary>
        /// Infinite scroll for the information list, where the bound count is where the next page
        /// starts. With 23 items and 10 shown, it skips 10 and takes 10 to reach 20, then adds the
        /// last 3. At 23 the count check fails and nothing is added.
        /// </summary>
        private async void ListInformation_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            try
            {
                // A threshold event that arrives while an append is running is dropped instead of
                // queued.
                if (!IsBusy)
                {
                    IsBusy = true;

                    int showDataCount = dataBinding_Information.Count();

                    if (showDataCount < ListData_Information.Count())
                    {
                        await PopupExtension.ShowLoading();
                        // The half-second pause keeps the loading popup visible before the rows
                        // are added.
                        await Task.Delay(500);

                        dataBinding_Information.AddRange(
                            ListData_Information
                            .Skip(showDataCount)
                            .Take(showDataRow)
                        );

                        await PopupExtension.HideLoading();

                    }
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // Resets the flag on failure so later scrolls can still load, and hides the popup
                // the try may have left open.
                IsBusy = false;
                await PopupExtension.HideLoading();
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Same paging as the information list, using this list's collections and the shared IsBusy
        /// flag; each threshold appends at most showDataRow rows.
        /// </summary>
        private async void ListNotification_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    int showDataCount = dataBinding_Notification.Count();

                    if (showDataCount < ListData_Notification.Count())
                    {
                        await PopupExtension.ShowLoading();
                        await Task.Delay(500);

                        dataBinding_Notification.AddRange(
                            ListData_Notification
                            .Skip(showDataCount)
                            .Take(showDataRow)
                        );

                        await PopupExtension.HideLoading();

                    }
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await PopupExtension.HideLoading();
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Opens the tapped item's detail page, taking the NotificationModel from the gesture's
        /// command parameter. An unread item ("N") is first marked as read on the server and opens
        /// only if that succeeds; other items open directly.
        /// </summary>
        private async void InformationGestureRecognizer_Tapped(object sender, EventArgs e)

        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    await PopupExtension.ShowLoading();
                    TappedEventArgs args = (TappedEventArgs)e;

                    NotificationModel dataObject = args.Parameter as NotificationModel;

                    if (dataObject.READ_FLG.IsNotNull() && dataObject.READ_FLG == "N")
                    {
                        bool resultAPI = await UpdateNotiAsync(dataObject.NOTI_ID, "READ", "Y");
                        if (resultAPI)
                        {
                            await Navigation.PushAsync(new NotificationDetail(dataObject));
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อกรุณาลองใหม่ภายหลัง", "ตกลง");
                        }
                    }
                    else
                    {
                        await Navigation.PushAsync(new NotificationDetail(dataObject));
                    }
                    // The analytics label includes the item's title and is sent even when marking
                    // as read failed and no detail page opened.
                    eventTracker.SendEvent("notification", Utility.SetFirebaseAnalyticParam("click-topic-" + dataObject.TITLE, "notification"));
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                // Always hides the popup, covering the offline path and the error paths as well.
                await PopupExtension.HideLoading();
            }
        }
        #endregion
    }
}
