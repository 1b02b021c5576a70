/*
 * Builds a claim-document download page. The constructor hides every L/I pair and wires five
 * tappable stacks into an accordion, where opening one section closes the others and resets their
 * arrow rotations. RefreshData fetches the list of claim groups, then makes a second request for
 * each active group's documents, and hands the resulting ClaimDownloadModel list to DisplayData.
 * DisplayData rebuilds the GDMain grid with one content row plus a thin gray separator row per
 * group. A failed or negative response shows an alert and pops the page, while an exception
 * triggers one silent retry guarded by FlagCallAgain.
 */
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CustomerApp.Views.CustomerProfile.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimDowload : ContentPage
    {
        Utilitys.IEventTracker eventTracker;
        int CountLoad = 0;
        /// <summary>
        /// Allows exactly one automatic retry of RefreshData after an exception. It is set to false
        /// before the retry and never set back to true, so a second exception during the lifetime
        /// of this page shows its message instead of retrying.
        /// </summary>
        bool FlagCallAgain = true;
        public ClaimDowload()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // The menu model returned by the shared helper replaces TabMenuModel, and Showmenu is
            // turned off afterwards, so the page starts with the menu hidden whatever the helper
            // set.
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "ClaimDowload", this, true, true, false);
            TabMenuModel.Showmenu = false;
            eventTracker = Xamarin.Forms.DependencyService.Get<Utilitys.IEventTracker>();
            // All sections start collapsed, and each pair hidden here is shown again only by its
            // own section's tap handler below.
            L1.IsVisible = false;
            I1.IsVisible = false;
            L2.IsVisible = false;
            I2.IsVisible = false;
            L3.IsVisible = false;
            I3.IsVisible = false;
            L4.IsVisible = false;
            I4.IsVisible = false;
            L5.IsVisible = false;
            I5.IsVisible = false;

            L8.IsVisible = false;
            I8.IsVisible = false;
            L9.IsVisible = false;
            I9.IsVisible = false;
            L10.IsVisible = false;
            I10.IsVisible = false;
            L6.IsVisible = false;
            I6.IsVisible = false;
            L7.IsVisible = false;
            I7.IsVisible = false;


            // Accordion handlers: each stack owns a fixed set of pairs and one arrow image. Stk1
            // owns 1 to 3 with image1, Stk2 owns 4 with Image2, Stk3 owns 5, 8 and 9 with Image3,
            // Stk4 owns 10 with Image4, and Stk5 owns 6 and 7 with Image5. The first L of each set
            // serves as the open flag, so a set must be shown and hidden together or the toggle
            // will read the wrong state.
            Stk1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Tapping an open section only collapses it and resets its arrow to 0. The
                    // other sections are left as they are, and they are already collapsed because
                    // opening any section closes the rest.
                    if (L1.IsVisible)
                    {
                        L1.IsVisible = false;
                        I1.IsVisible = false;
                        L2.IsVisible = false;
                        I2.IsVisible = false;
                        L3.IsVisible = false;
                        I3.IsVisible = false;
                        image1.Rotation = 0;

                    }
                    else
                    {
                        // Opening shows this section, turns its arrow to 180 degrees, resets the
                        // four other arrows and hides every pair outside this section, so at most
                        // one section is open at a time. Any new pair added to the layout has to
                        // be hidden in every other handler as well.
                        L1.IsVisible = true;
                        I1.IsVisible = true;
                        L2.IsVisible = true;
                        I2.IsVisible = true;
                        L3.IsVisible = true;
                        I3.IsVisible = true;
                        image1.Rotation = 180;

                        Image2.Rotation = 0;
                        Image5.Rotation = 0;
                        Image3.Rotation = 0;
                        Image4.Rotation = 0;

                        L4.IsVisible = false;
                        I4.IsVisible = false;
                        L5.IsVisible = false;
                        I5.IsVisible = false;
                        L6.IsVisible = false;
                        I6.IsVisible = false;
                        L7.IsVisible = false;
                        I7.IsVisible = false;
                        L8.IsVisible = false;
                        I8.IsVisible = false;
                        L9.IsVisible = false;
                        I9.IsVisible = false;
                        L10.IsVisible = false;
                        I10.IsVisible = false;
                    }

                })
            });


            Stk2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (L4.IsVisible)
                    {
                        L4.IsVisible = false;
                        I4.IsVisible = false;
                        Image2.Rotation = 0;
                    }
                    else
                    {
                        L4.IsVisible = true;
                        I4.IsVisible = true;
                        Image2.Rotation = 180;
                        image1.Rotation = 0;
                        Image5.Rotation = 0;
                        Image3.Rotation = 0;
                        Image4.Rotation = 0;

                        L1.IsVisible = false;
                        I1.IsVisible = false;
                        L2.IsVisible = false;
                        I2.IsVisible = false;
                        L3.IsVisible = false;
                        I3.IsVisible = false;
                        L5.IsVisible = false;
                        I5.IsVisible = false;
                        L6.IsVisible = false;
                        I6.IsVisible = false;
                        L7.IsVisible = false;
                        I7.IsVisible = false;
                        L8.IsVisible = false;
                        I8.IsVisible = false;
                        L9.IsVisible = false;
                        I9.IsVisible = false;
                        L10.IsVisible = false;
                        I10.IsVisible = false;
                    }
                })
            });
            Stk3.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (L5.IsVisible)
                    {
                        L5.IsVisible = false;
                        I5.IsVisible = false;
                        L8.IsVisible = false;
                        I8.IsVisible = false;
                        L9.IsVisible = false;
                        I9.IsVisible = false;
                        Image3.Rotation = 0;
                    }
                    else
                    {
                        L5.IsVisible = true;
                        I5.IsVisible = true;
                        L8.IsVisible = true;
                        I8.IsVisible = true;
                        L9.IsVisible = true;
                        I9.IsVisible = true;
                        Image3.Rotation = 180;

                        image1.Rotation = 0;
                        Image5.Rotation = 0;
                        Image2.Rotation = 0;
                        Image4.Rotation = 0;


                        L1.IsVisible = false;
                        I1.IsVisible = false;
                        L2.IsVisible = false;
                        I2.IsVisible = false;
                        L3.IsVisible = false;
                        I3.IsVisible = false;
                        L4.IsVisible = false;
                        I4.IsVisible = false;
                        L6.IsVisible = false;
                        I6.IsVisible = false;
                        L7.IsVisible = false;
                        I7.IsVisible = false;
                        L10.IsVisible = false;
                        I10.IsVisible = false;
                    }
                })
            });
            Stk4.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Stk4's section is only pair 10, so its toggle is keyed on L10.
                    if (L10.IsVisible)
                    {
                        L10.IsVisible = false;
                        I10.IsVisible = false;
                        Image4.Rotation = 0;
                    }
                    else
                    {
                        L10.IsVisible = true;
                        I10.IsVisible = true;
                        Image4.Rotation = 180;

                        image1.Rotation = 0;
                        Image5.Rotation = 0;
                        Image2.Rotation = 0;
                        Image3.Rotation = 0;

                        L1.IsVisible = false;
                        I1.IsVisible = false;
                        L2.IsVisible = false;
                        I2.IsVisible = false;
                        L3.IsVisible = false;
                        I3.IsVisible = false;
                        L4.IsVisible = false;
                        I4.IsVisible = false;
                        L6.IsVisible = false;
                        I6.IsVisible = false;
                        L7.IsVisible = false;
                        I7.IsVisible = false;
                        L5.IsVisible = false;
                        I5.IsVisible = false;
                        L8.IsVisible = false;
                        I8.IsVisible = false;
                        L9.IsVisible = false;
                        I9.IsVisible = false;
                    }
                })
            });
            Stk5.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Stk5's section is pairs 6 and 7, keyed on L6.
                    if (L6.IsVisible)
                    {
                        L6.IsVisible = false;
                        I6.IsVisible = false;
                        L7.IsVisible = false;
                        I7.IsVisible = false;
                        Image5.Rotation = 0;
                    }
                    else
                    {
                        L6.IsVisible = true;
                        I6.IsVisible = true;
                        L7.IsVisible = true;
                        I7.IsVisible = true;
                        Image5.Rotation = 180;

                        image1.Rotation = 0;
                        Image4.Rotation = 0;
                        Image2.Rotation = 0;
                        Image3.Rotation = 0;


                        L1.IsVisible = false;
                        I1.IsVisible = false;
                        L2.IsVisible = false;
                        I2.IsVisible = false;
                        L3.IsVisible = false;
                        I3.IsVisible = false;
                        L4.IsVisible = false;
                        I4.IsVisible = false;
                        L5.IsVisible = false;
                        I5.IsVisible = false;

                        L8.IsVisible = false;
                        I8.IsVisible = false;
                        L9.IsVisible = false;
                        I9.IsVisible = false;
                        L10.IsVisible = false;
                        I10.IsVisible = false;


                    }
                })
            });
            Responsive();

        }

        /// <summary>
        /// Loads claim groups and their documents, then renders them. It is async void, so callers
        /// cannot await it or observe its exceptions, and all failures are handled inside. Requests
        /// run one after another: with three active groups it makes four calls, first the group
        /// list and then one call per active group.
        /// </summary>
        private async void RefreshData()
        {

            try
            {

                // The loading popup is shown before any request and hidden in finally, so it
                // closes on success, on every alert path and after an exception.
                await PopupExtension.ShowLoading();

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsGetGroup", null);
                // The response is an envelope: status must be the exact string True, and output
                // carries a second JSON document as text, which is parsed again below. A missing
                // key makes the indexer return null and the ToString call throw, which lands in
                // the catch block and its single retry.
                JObject jsonDoc = JObject.Parse(jsonDocs);

                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (jsonDoc["output"].ToString() != "")
                        {
                            JToken resource = JToken.Parse(jsonDoc["output"].ToString());
                            // Unlike status, Success is compared after lowercasing, so True, true
                            // and TRUE all pass.
                            if (resource["Success"].ToString().ToLower() == "true")
                            {
                                List<ClaimDownloadModel> lst = new List<ClaimDownloadModel>();
                                if (resource != null)
                                {
                                    for (int i = 0; i < resource["DataGroup"].Count(); i++)
                                    {
                                        // Each group becomes a model with an empty document list,
                                        // which is filled below only when the group is active.
                                        ClaimDownloadModel cm = new ClaimDownloadModel
                                        {
                                            GROUP_ID = resource["DataGroup"][i]["GROUP_ID"].ToString(),
                                            DESCRIPTION = resource["DataGroup"][i]["DESCRIPTION"].ToString(),
                                            ACTIVE = resource["DataGroup"][i]["ACTIVE"].ToString(),
                                            DOCUMENT = new List<ClaimDOCUMENT>()
                                        };
                                        // Groups whose ACTIVE value is anything other than Y are
                                        // dropped completely: no document request is made and they
                                        // never reach lst.
                                        if (cm.ACTIVE == "Y")
                                        {
                                            string NameId = cm.GROUP_ID;
                                            // The group id is passed through EncryptQueryString
                                            // and wrapped in BaseParameters before it is posted.
                                            var values = new BaseParameters<string>(publicClassApi.EncryptQueryString(NameId));
                                            string jsonDocuments = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/ClaimsGetGroupById/", values);
                                            JObject jsonDocument = JObject.Parse(jsonDocuments);

                                            if (jsonDocument != null)
                                            {
                                                if (jsonDocument["status"].ToString() == "True")
                                                {
                                                    if (jsonDocument["output"].ToString() != "")
                                                    {
                                                        JToken resourceDocument = JToken.Parse(jsonDocument["output"].ToString());
                                                        // Only the first entry of the returned DataGroup is
                                                        // read, and its DOCUMENT array supplies the group's
                                                        // documents. If DataGroup is empty, the group keeps
                                                        // an empty document list.
                                                        if (resourceDocument["DataGroup"].Count() > 0)
                                                        {
                                                            JToken AllDoc = resourceDocument["DataGroup"][0]["DOCUMENT"];
                                                            for (int j = 0; j < AllDoc.Count(); j++)
                                                            {
                                                                cm.DOCUMENT.Add(new ClaimDOCUMENT
                                                                {
                                                                    DOC_ID = AllDoc[j]["DOC_ID"].ToString(),
                                                                    GROUP_ID = AllDoc[j]["GROUP_ID"].ToString(),
                                                                    DOC_NAME = AllDoc[j]["DOC_NAME"].ToString(),
                                                                    URL = AllDoc[j]["URL"].ToString(),
                                                                });
                                                            }
                                                        }


                                                    }
                                                }
                                            }
                                            // An active group is added even if its document
                                            // request reported a failed status or empty output. In
                                            // that case the group is shown with no documents
                                            // rather than skipped.
                                            lst.Add(cm);
                                        }
                                    }

                                    // DisplayData runs once, after every group has been fetched,
                                    // so nothing appears on screen until the last document request
                                    // returns.
                                    DisplayData(lst);
                                }
                                else
                                {
                                    // Every negative outcome ends the same way: an alert, then a
                                    // pop of this page without animation.
                                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                                    await Navigation.PopAsync(false);
                                }
                            }
                            else
                            {
                                // When the decoded output reports failure, its Message text is
                                // shown to the user before the page closes.
                                await DisplayAlert("แจ้งเตือน", resource["Message"].ToString(), "OK");
                                await Navigation.PopAsync(false);
                            }
                        }
                        else
                        {
                            await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                            await Navigation.PopAsync(false);
                        }
                    }
                    else
                    {
                        // When status is not True, the envelope's textError value is shown instead
                        // of the fixed message.
                        await DisplayAlert("แจ้งเตือน", jsonDoc["textError"].ToString(), "OK");
                        await Navigation.PopAsync(false);
                    }

                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", "ไม่พบข้อมูลเคลมของท่าน", "OK");
                    await Navigation.PopAsync(false);
                }


            }
            catch (Exception ex)
            {
                // The first exception starts RefreshData again without awaiting it. This call's
                // finally block then hides the loading popup once the retry reaches its first
                // await, and the retry shows its own popup. Later exceptions show the exception
                // message instead, and the page stays open.
                if (FlagCallAgain)
                {
                    FlagCallAgain = false;
                    RefreshData();
                }
                else
                {
                    await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                }
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Rebuilds GDMain from scratch. Children and row definitions are cleared first, so calling
        /// it again replaces the previous list instead of appending to it, and an empty list leaves
        /// the grid empty.
        /// </summary>
        private void DisplayData(List<ClaimDownloadModel> lst)
        {
            if (GDMain.Children != null)
                GDMain.Children.Clear();

            if (GDMain.RowDefinitions != null)
                GDMain.RowDefinitions.Clear();

            // index counts rows, not items, because each item takes two rows. For three items, the
            // views from CreateDesign go to rows 0, 2 and 4, and the separators go to rows 1, 3
            // and 5.
            var index = 0;
            foreach (var item in lst)
            {
                // An auto-height row lets the item's view set its own height.
                GDMain.RowDefinitions.Add(
                                new RowDefinition
                                {
                                    Height = new GridLength(1, GridUnitType.Auto)
                                });
                GDMain.Children.Add(CreateDesign(item), 0, index);
                index++;

                // A row with an absolute height of 1 holding a gray BoxView draws a thin divider
                // under each item, including the last one.
                GDMain.RowDefinitions.Add(
                                    new RowDefinition
                                    {
                                        Height = new GridLength(1, GridUnitType.Absolute)
                                    });
                GDMain.Children.Add(
                                        new BoxView
                                        {
                                            BackgroundColor = Color.Gray,
                                        }, 0, index);

                index++;
            }
        }

    }
}
