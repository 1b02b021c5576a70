/*
 * Shows the signed-in user's notifications as a hand-built grid and lets the user select entries
 * and send a status update for them. RefreshDataAsync loads ListData, and RefeshNotiDesign then
 * turns each notification into two grid rows: a content row and a one-unit separator. Pressing the
 * snowball button the first time enters edit mode by widening the checkbox column and switching
 * the icon to trashcan. Pressing it again sends UpdateNotiAsync for each selected entry, leaves
 * edit mode and reloads. Tap handlers, the snowball handler and Back_Clicked share dataRemove, and
 * FlagClick stops the buttons from running twice at once.
 */
using CustomerApp.Controller;
using CustomerApp.Controls;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Views.HappyLifeClub;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static CustomerApp.PublicClass.publicClassApi;

namespace CustomerApp.Views.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Note : ContentPage
    {
        /// <summary>
        /// Re-entrancy guard for the back and snowball handlers: it is cleared while one of them
        /// runs, and a tap arriving in that window is ignored.
        /// </summary>
        private bool FlagClick = true;
        /// <summary>
        /// One check state per notification, in ListData order; the tap handler reads FLAG here by
        /// the checkbox's index.
        /// </summary>
        private List<ItemCheckBox> lisItemtCheck;
        /// <summary>
        /// Checkbox controls in the same order as lisItemtCheck, so one index addresses a control
        /// and its state.
        /// </summary>
        private List<CustomMultiCheckBox> listCustomCheck = new List<CustomMultiCheckBox>();
        /// <summary>
        /// Request body for UpdateNotiStatus. UpdateNotiAsync sends NAME_ID as is and encrypts the
        /// other three values first.
        /// </summary>
        public class V_NOTIFICATION_UPDATE_MODEL
        {
            public string NAME_ID { get; set; }
            public string TASK { get; set; }
            public string NOTI_ID { get; set; }
            public string TASK_FLG { get; set; }
        }
        /// <summary>
        /// Notifications from the last successful load; the delete loop matches selections against
        /// it by NOTI_ID.
        /// </summary>
        private List<NotificationModel> ListData = new List<NotificationModel>();
        public Note()
        {
            InitializeComponent();
            // Keeps the page content inside the iOS safe area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            TabMenuModel = MainControl.SetResposiveMainMenuEm(TabMenuModel, Navigation, "Note", this, true, false, true);
            TabMenuModel.Showmenu = false;
            // A width of zero hides the checkbox column. Back_Clicked treats zero as "not in edit
            // mode".
            GridVisible.Width = 0.0;
            TabMenuModel.IconSource = ImageSource.FromFile("editIcon.png");
            // The lambda reads the dataRemove field when it runs, so it always passes the list
            // built by the latest RefeshNotiDesign even though that method replaces the list.
            TabMenuModel.tapSnowBallCommand = new Command(() => SnowBall_Clicked(Navigation, dataRemove));
            TabMenuModel.BackCommand = new Command(() => Back_Clicked(Navigation));
            // Clearing before assigning the same TabMenuModel raises a binding-context change, so
            // bindings pick up the new icon and menu values.
            ClearValue(BindingContextProperty);
            BindingContext = TabMenuModel;
            SetResponsive();
        }
        async Task RefreshDataAsync()
        {
            try
            {
                // Only the first tuple item, the notification list, is used here.
                var valueTurple = await GetNotification.AsyncNoteNotification();
                ListData = new List<NotificationModel>();
                ListData = valueTurple.Item1;
                // RefeshNotiDesign is async void and is not awaited, so this method returns while
                // the rows may still be built under the loading popup.
                RefeshNotiDesign();
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            };
        }
        private int newID = 0;
        private async void RefeshNotiDesign()
        {
            try
            {
                await CustomerApp.Utilitys.Extensions.PopupExtension.ShowLoading();
                // Rebuilding starts from an empty grid and fresh selection lists, so any earlier
                // checkbox selection is lost after each refresh.
                MainGrid.Children.Clear();
                dataRemove = new List<NotificationModel>();
                lisItemtCheck = new List<ItemCheckBox>();
                dataRemove = new List<NotificationModel>();
                listCustomCheck = new List<CustomMultiCheckBox>();
                // i is the grid row and moves by two per notification, while j is the notification
                // index. The first item uses rows 0 and 1 with j 0, and the second uses rows 2 and
                // 3 with j 1.
                int i = -1;
                int j = 0;

                foreach (var item in ListData)
                {
                    MainGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });

                    i++;
                    lisItemtCheck.Add(new ItemCheckBox()
                    {
                        FLAG = false,
                        Text = ""
                    });
                    var customMulti = new CustomMultiCheckBox()
                    {
                        ItemValue = lisItemtCheck.Last(),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    };

                    // The index is kept as text in StyleId, and the tap handler parses it back to
                    // find this checkbox's state and control.
                    customMulti.StyleId = j.ToString();
                    listCustomCheck.Add(customMulti);
                    customMulti.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {
                            // The check passes when listCustomCheck at this index is this control,
                            // which holds while both lists are rebuilt together.
                            if (customMulti.StyleId == listCustomCheck[int.Parse(customMulti.StyleId)].StyleId)
                            {
                                // A true FLAG appends the notification to dataRemove. Otherwise
                                // the loop below removes only the first entry that is the same
                                // object, and nothing changes if none is found.
                                if (lisItemtCheck[int.Parse(customMulti.StyleId)].FLAG)
                                {
                                    dataRemove.Add(item);
                                }
                                else
                                {
                                    int nIndex = 0;
                                    int fIndex = 0;
                                    bool ckSame = false;
                                    foreach (var items in dataRemove)
                                    {
                                        if (items == item)
                                        {
                                            fIndex = nIndex;
                                            ckSame = true;
                                            break;
                                        }
                                        nIndex++;
                                    }

                                    if (ckSame)
                                    {
                                        dataRemove.RemoveAt(fIndex);
                                    }
                                }
                            }
                        })
                    });
                    // Column 0 holds the checkbox, column 1 a grey divider, column 2 the star
                    // area, column 3 the title and message, and column 4 the date.
                    MainGrid.Children.Add(customMulti, 0, i);

                    var BoxLine1 = new BoxView
                    {
                        BackgroundColor = Color.LightGray
                    };
                    MainGrid.Children.Add(BoxLine1, 1, i);
                    var stackMail = new StackLayout()
                    {
                        BackgroundColor = item.READ_FLG == "Y" ? Color.Transparent : Color.FromHex("#c9eefb"),
                        Spacing = 0
                    };
                    // The star image is added only for IMPORTANT_FLG "Y". stackMail is placed in
                    // column 2 either way, so every row keeps the same column layout.
                    if (!string.IsNullOrWhiteSpace(item.IMPORTANT_FLG) && item.IMPORTANT_FLG == "Y")
                    {
                        Image VectorStar = new Image
                        {
                            Source = "VectorSmartRed",
                            VerticalOptions = LayoutOptions.Start,
                            Margin = new Thickness(15, 10, 0, 10)
                        };
                        // On tablets the star is larger and sits further in.
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            VectorStar.Margin = new Thickness(20, 15, 0, 0);
                            VectorStar.HeightRequest = 35;
                            VectorStar.WidthRequest = 35;
                        }
                        stackMail.Children.Add(VectorStar);
                        MainGrid.Children.Add(stackMail, 2, i);
                        VectorStar = null;
                    }
                    else
                    {
                        MainGrid.Children.Add(stackMail, 2, i);
                    }

                    var stackDetail = new StackLayout()
                    {
                        BackgroundColor = item.READ_FLG == "Y" ? Color.Transparent : Color.FromHex("#c9eefb"),
                        Spacing = 0
                    };
                    Label lblHeaderDetail = new Label
                    {
                        Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 20, 5, 0) : new Thickness(5, 10, 5, 0),
                        Text = string.IsNullOrWhiteSpace(item.TITLE) ? "-" : item.TITLE,
                        VerticalOptions = LayoutOptions.Start,
                        TextColor = Color.FromHex("#004D9D"),
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20,
                    };
                    Label lblDetailSmall = new Label
                    {
                        Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10, 0, 0, 25) : new Thickness(5, 0, 0, 10),
                        Text = item.MSG,
                        VerticalOptions = LayoutOptions.Start,
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 20,
                    };
                    stackDetail.Children.Add(lblHeaderDetail);
                    stackDetail.Children.Add(lblDetailSmall);
                    MainGrid.Children.Add(stackDetail, 3, i);

                    var stackDate = new StackLayout()
                    {
                        BackgroundColor = item.READ_FLG == "Y" ? Color.Transparent : Color.FromHex("#c9eefb"),
                        Spacing = 0
                    };
                    MainGrid.Children.Add(stackDate, 4, i);
                    Label lblHeaderDate = new Label
                    {
                        Text = item.NOTI_DATE_STR,
                        HorizontalTextAlignment = TextAlignment.End,
                        Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 17,
                        Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(15, 20, 15, 0) : new Thickness(15, 10, 15, 0),
                    };
                    stackDate.Children.Add(lblHeaderDate);

                    var ToHappy = new TapGestureRecognizer();

                    // The second row of each pair is a separator with a height of one unit.
                    i++;
                    MainGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1)
                    });

                    //เส้นกั้นระหว่างแต่ละแถว
                    var BoxLine2 = new BoxView
                    {
                        BackgroundColor = Color.LightGray
                    };
                    MainGrid.Children.Add(BoxLine2, 0, i);
                    // The separator spans all five columns, so it runs under the checkbox column
                    // as well.
                    Grid.SetColumnSpan(BoxLine2, 5);
                    j++;
                    BoxLine1 = null;
                    stackMail = null;
                    stackDetail = null;
                    lblHeaderDetail = null;
                    lblDetailSmall = null;
                    stackDate = null;
                    lblHeaderDate = null;
                    ToHappy = null;
                    BoxLine2 = null;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
            finally
            {
                // The loading popup is hidden on both success and error.
                await PopupExtension.HideLoading();
            }
            ;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the open animation on the page at the top of the navigation stack.
            await AnimationFunction.AnimationOpen(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this);
            // With no connection, a popup is shown and nothing is loaded, so the grid keeps
            // whatever it showed before.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
            }
            else
            {
                await RefreshDataAsync();
            }
        }
        /// <summary>
        /// Returns true only when the service answers with status "True" and
        /// output.ProcessResult.Successed is "true", compared without case. It returns false for
        /// any other answer and for any exception, including a missing key or invalid JSON.
        /// </summary>
        private async Task<bool> UpdateNotiAsync(string NOTI_ID, string _task, string _task_flg)
        {
            try
            {
                V_NOTIFICATION_UPDATE_MODEL paramRequest = new V_NOTIFICATION_UPDATE_MODEL()
                {
                    NAME_ID = UserId.MyProperty,
                    NOTI_ID = EncryptQueryString(NOTI_ID),
                    TASK = EncryptQueryString(_task),
                    TASK_FLG = EncryptQueryString(_task_flg)
                };
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/UpdateNotiStatus/", paramRequest);
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {

                    // A JSON boolean true gives "True" through ToString, and the comparison is
                    // case-sensitive.
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        // output is parsed again because its string form is itself a JSON object.
                        JObject resourceSer = JObject.Parse(jsonDoc["output"].ToString());
                        if (resourceSer != null)
                        {
                            if (resourceSer["ProcessResult"]["Successed"].ToString().ToLower() == "true")
                            {
                                // After a successful update, the app-wide notification data is
                                // reloaded through GetNotification.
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
            catch (Exception ex)
            {
                return false;
            }
        }
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The close animation needs a page on the stack, so it is skipped when the stack is
            // empty.
            if (Navigation.NavigationStack.Count > 0)
                await AnimationFunction.AnimationClose(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1], this, false);
        }

        private async void Back_Clicked(INavigation navigation)
        {
            // 0.0 converts to an absolute GridLength, so this test is true only outside edit mode.
            // In that case back pops the page. In edit mode, back leaves edit mode and stays on
            // the page.
            if (GridVisible.Width.Equals(new GridLength(0, GridUnitType.Absolute)))
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    await Navigation.PopAsync();
                    FlagClick = true;
                }
            }
            else
            {
                if (FlagClick)
                {
                    FlagClick = false;
                    GridVisible.Width = 0;
                    TabMenuModel.IconSource = ImageSource.FromFile("editIcon.png");
                    ClearValue(BindingContextProperty);
                    BindingContext = TabMenuModel;
                    // Rebuilding the rows also empties dataRemove, so selections made in edit mode
                    // are dropped.
                    RefeshNotiDesign();
                    FlagClick = true;
                }
            }
        }
        private void SetResponsive()
        {
            double GridSizeRes = 16;
            double GridSizeMediumRes = 32;

            if (Device.Idiom == TargetIdiom.Phone)
            {

            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {


            }
        }
        private List<NotificationModel> dataRemove = new List<NotificationModel>();
        /// <summary>
        /// The current icon decides the mode. The string form of the file image source set at 420
        /// for trashcan.png marks edit mode, and any other icon enters it.
        /// </summary>
        private async void SnowBall_Clicked(INavigation navigation, List<NotificationModel> dataList)
        {
            if (FlagClick)
            {
                FlagClick = false;
                var getIcon = TabMenuModel.IconSource;
                if (getIcon.ToString() == "File: trashcan.png")
                {
                    if (publicClassApi.CheckConnect())
                    {
                        if (dataList.Count > 0)
                        {
                            bool result = await DisplayAlert("แจ้งเตือน", "ต้องการที่จะลบหรือไม่", "ตกลง", "ยกเลิก");
                            if (result)
                            {
                                if (dataList.Count > 0)
                                {
                                    bool allDeleted = true;
                                    // Only selections that still have a NOTI_ID in ListData are
                                    // sent. Each match is awaited in turn, so 10 loaded items and
                                    // 2 selected give 20 comparisons and 2 requests.
                                    foreach (var items in ListData)
                                    {
                                        foreach (var delItem in dataList)
                                        {
                                            if (items.NOTI_ID == delItem.NOTI_ID)
                                            {
                                                // Each selected notification is updated with task
                                                // "FAVO" and flag "N".
                                                if (!await UpdateNotiAsync(delItem.NOTI_ID, "FAVO", "N"))
                                                {
                                                    allDeleted = false;
                                                }
                                            }
                                        }
                                    }
                                    // One alert covers all failures. The page still leaves edit
                                    // mode and reloads afterwards.
                                    if (!allDeleted)
                                    {
                                        await DisplayAlert("แจ้งเตือน", "ลบข้อมูลไม่สำเร็จ", "ตกลง");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("แจ้งเตือน", "กรุณาตรวจสอบการเชื่อมต่ออินเตอร์เน็ต", "ตกลง");
                    }

                    // After the delete attempt or the offline alert, the page leaves edit mode and
                    // reloads from the service.
                    GridVisible.Width = 0;
                    TabMenuModel.IconSource = ImageSource.FromFile("editIcon.png");
                    ClearValue(BindingContextProperty);
                    BindingContext = TabMenuModel;
                    await RefreshDataAsync();
                }
                else
                {
                    // A width of 55 reveals the checkbox column, and the trashcan icon marks edit
                    // mode for the next press.
                    GridVisible.Width = 55;
                    TabMenuModel.IconSource = ImageSource.FromFile("trashcan.png");
                    ClearValue(BindingContextProperty);
                    BindingContext = TabMenuModel;
                }
                CheckIsEnableTap();
                FlagClick = true;
            }
        }

        private void CheckIsEnableTap()
        {
        }

        /// <summary>
        /// Builds a grey card for a NoteModel from its title and detail labels, with larger margins
        /// on tablets. Tapping the card opens the privilege detail for id.
        /// </summary>
        private StackLayout NoteDesign(NoteModel data, int id)
        {
            StackLayout parrent = new StackLayout()
            {
                BackgroundColor = Color.FromHex("#f9f9f9"),
                Spacing = 0
            };

            Label lblHeaderDetail = new Label
            {
                Margin = new Thickness(15, 10, 5, 0),
                Text = data.Titel,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#004D9D"),
                Style = (Style)Application.Current.Resources["labelHeaderStyle"],
                FontAttributes = FontAttributes.Bold,
            };
            Label lblDetailSmall = new Label
            {
                Margin = new Thickness(15, 0, 0, 10),
                Text = data.Detail,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelStyle"],
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
            };
            Label lblDate = new Label
            {
                Margin = new Thickness(15, 0, 0, 0),
                Text = data.Date,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelStyle"],
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
            };
            parrent.Children.Add(lblHeaderDetail);
            parrent.Children.Add(lblDetailSmall);
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                parrent.Margin = new Thickness(20, 15, 20, 15);
            }
            TapGestureRecognizer tapHappy = new TapGestureRecognizer();
            // The handler captures id, so each card opens its own detail page.
            tapHappy.Tapped += (s, e) => HappyEvent_Click(id);
            parrent.GestureRecognizers.Add(tapHappy);
            return parrent;
        }
        private async void HappyEvent_Click(int id)
        {
            // The detail page is pushed with animation turned off.
            await Navigation.PushAsync(new PrivilegeDetail2(id, false), false);
        }
    }
}
