/*
 * Shows the user's electronic documents as a paged list, with pull-to-refresh, filtering by
 * document type and by policy, and navigation to a detail page. The full list is fetched from the
 * web API into ListData_ElectronicDocument, and only pages of showDataRow records are copied into
 * the bound collection. Each time the list nears its end, the threshold handler appends the next
 * page, taken from the full list or from the filtered list depending on IsFilterMode. The filter
 * modal edits a FilterElectronicDocument built from the loaded data and answers through
 * MessagingCenter "ApplyFilter" and "ClearFilter" messages, which rebuild the filtered list or
 * restore the unfiltered view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.Model.ElectronicDocument;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CustomerApp.PublicClass;
using Image = Acr.UserDialogs.Image;
using Application = Xamarin.Forms.Application;
using Modal = CustomerApp.Views.ElectronicDocument;

namespace CustomerApp.Views.ElectronicDocument
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListElectronicDocument : ContentPage
    {
        /// <summary>
        /// Collection bound to the list view; it holds only the pages shown so far, and its Count
        /// is the offset the paging handler skips to.
        /// </summary>
        private ObservableCollection<Model.ElectronicDocument.ElectronicDocument> dataBinding_ElectronicDocument;
        /// <summary>
        /// Full result of the last web API load; both the filter groups and the filtered list are
        /// derived from it.
        /// </summary>
        private List<Model.ElectronicDocument.ElectronicDocument> ListData_ElectronicDocument;
        /// <summary>
        /// Full filtered result, rebuilt on each applied filter; paging reads from it only while
        /// IsFilterMode is true.
        /// </summary>
        private List<Model.ElectronicDocument.ElectronicDocument> ListData_FilterElectronicDocument;
        /// <summary>
        /// Filter state shared with the modal, including each group's IsChecked flag; null means it
        /// must be rebuilt from the current data on the next filter tap.
        /// </summary>
        private FilterElectronicDocument filterElectronicDocument;
        /// <summary>
        /// Re-entrancy guard for the paging handler, so a second threshold event during the
        /// half-second delay cannot append the same page twice.
        /// </summary>
        private bool IsBusy;
        private bool IsFilterMode;
        /// <summary>
        /// Page size: the first load shows ten records and each threshold event appends up to ten
        /// more.
        /// </summary>
        private const int showDataRow = 10;

        public ListElectronicDocument()
        {
            // The two colors are cached once to mark the filter tab as active (first) or inactive
            // (second).
            colorLORNEVIACorporateBlue = (Color)Application.Current.Resources["LORNEVIACorporateBlue"];
            colorLORNEVIACorporateDarkBlue = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"];

            dataBinding_ElectronicDocument = new ObservableCollection<Model.ElectronicDocument.ElectronicDocument>();
            ListData_ElectronicDocument = new List<Model.ElectronicDocument.ElectronicDocument>();
            ListData_FilterElectronicDocument = new List<Model.ElectronicDocument.ElectronicDocument>();
            filterElectronicDocument = null;

            IsBusy = false;
            IsFilterMode = false;

            // Named elements such as ResultElectronicDocument and Panel_Filter exist only after
            // InitializeComponent, so every line that touches them must follow it.
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "DocElc", this, true, false, false);

            ResultElectronicDocument.ItemsSource = dataBinding_ElectronicDocument;

            // The modal sends the edited filter object back with "ApplyFilter"; "ClearFilter"
            // carries no payload and only resets the view.
            MessagingCenter.Subscribe<Modal.FilterModal, FilterElectronicDocument>(this, "ApplyFilter", EventApplyFilter);
            MessagingCenter.Subscribe<Modal.FilterModal>(this, "ClearFilter", EventClearFilter);

            // The first load is queued on the main thread and runs after the constructor returns,
            // so the bound collection and filter panel are changed on the UI thread.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(500);

                try
                {
                    await PopupExtension.ShowLoading();

                    ListData_ElectronicDocument = await publicClassApi.WebApiListElectronicDocument();

                    // A null or empty result leaves nothing to filter, so the filter panel is
                    // hidden instead of shown.
                    if (ListData_ElectronicDocument != null && ListData_ElectronicDocument.Any())
                    {
                        dataBinding_ElectronicDocument.AddRangeClear(ListData_ElectronicDocument.Take(showDataRow));
                        ShowFilter();
                    }
                    else
                    {
                        dataBinding_ElectronicDocument.Clear();
                        HideFilter();
                    }
                }
                catch (Exception inEx)
                {
                    await DisplayAlert("Alert", inEx.Message, "OK");
                }
                finally
                {
                    await PopupExtension.HideLoading();
                }
            });

            // Pull-to-refresh: reloads from the API and, when a filter is active, first asks the
            // user whether to drop it; declining leaves both data and filter untouched.
            Command refreshCommand = new Command(async () =>
            {
                // Paging is detached while the source list is replaced, so a threshold event
                // cannot append from a list being reloaded; the finally block always reattaches
                // it.
                ResultElectronicDocument.RemainingItemsThresholdReached -= ListElectronicDocument_RemainingItemsThresholdReached;
                try
                {
                    if (IsFilterMode)
                    {
                        // The two-button alert returns true only for the accept button.
                        var answer = await DisplayAlert("Warning", "ท่านต้องการยกเลิกการค้นหาแบบละเอียด" + Environment.NewLine + "ใช่หรือไม่?", "ตกลง", "ยกเลิก");

                        if (answer)
                        {
                            // Resetting the filter first also nulls filterElectronicDocument, so
                            // the next filter tap rebuilds its groups from the reloaded data.
                            ClearFilterCondition();

                            ListData_ElectronicDocument = await publicClassApi.WebApiListElectronicDocument();

                            if (ListData_ElectronicDocument != null && ListData_ElectronicDocument.Any())
                            {
                                dataBinding_ElectronicDocument.AddRangeClear(ListData_ElectronicDocument.Take(showDataRow));
                                ShowFilter();
                            }
                            else
                            {
                                dataBinding_ElectronicDocument.Clear();
                                HideFilter();
                            }
                        }
                    }
                    else
                    {
                        ListData_ElectronicDocument = await publicClassApi.WebApiListElectronicDocument();

                        if (ListData_ElectronicDocument != null && ListData_ElectronicDocument.Any())
                        {
                            dataBinding_ElectronicDocument.AddRangeClear(ListData_ElectronicDocument.Take(showDataRow));
                            ShowFilter();
                        }
                        else
                        {
                            dataBinding_ElectronicDocument.Clear();
                            HideFilter();
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Alert", ex.Message, "OK");
                }
                finally
                {
                    ResultElectronicDocument.RemainingItemsThresholdReached += ListElectronicDocument_RemainingItemsThresholdReached;
                }

                // Reached on success and after a caught error alike, so the refresh spinner always
                // stops.
                PanelRefresh_ElectronicDocument.IsRefreshing = false;
            });

            PanelRefresh_ElectronicDocument.Command = refreshCommand;
        }

        /// <summary>
        /// Opens the filter modal only when data has been loaded; with an empty list the tap just
        /// shows and hides the loading popup.
        /// </summary>
        private async void TabFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();

                if (ListData_ElectronicDocument != null && ListData_ElectronicDocument.Any())
                {
                    // The filter object is built once and reused, so reopening the modal keeps the
                    // previous checked choices until the filter is cleared.
                    if (filterElectronicDocument == null)
                    {
                        filterElectronicDocument = new FilterElectronicDocument();

                        // One entry per distinct DocumentToken, titled by the first record in that
                        // group and sorted by title; for example, five records over two document
                        // tokens give two entries.
                        filterElectronicDocument.GroupDocuments =
                            ListData_ElectronicDocument.GroupBy(s => s.DocumentToken)
                                .Select(s => new FilterElectronicDocument_GroupDocument() { DocumentToken = s.Key, DocumentTitle = s.First().DocumentTitle })
                                .OrderBy(s => s.DocumentTitle)
                                .ToArray();

                        // Same grouping keyed on PolicyToken, with the first record's Policy as
                        // the display title.
                        filterElectronicDocument.GroupPolicys =
                            ListData_ElectronicDocument.GroupBy(s => s.PolicyToken)
                                .Select(s => new FilterElectronicDocument_GroupPolicy() { PolicyToken = s.Key, PolicyTitle = s.First().Policy })
                                .OrderBy(s => s.PolicyTitle)
                                .ToArray();
                    }

                    await Navigation.PushModalAsync(new Modal.FilterModal(filterElectronicDocument));
                }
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

        /// <summary>
        /// Applies the checked groups: with both kinds checked a record must match one checked
        /// document and one checked policy; with one kind checked it must match that kind only;
        /// with none checked the filter is cleared.
        /// </summary>
        private async void EventApplyFilter(Modal.FilterModal modal, FilterElectronicDocument document)
        {
            try
            {
                // Set before validation; ClearFilterCondition turns it back off when nothing is
                // checked.
                IsFilterMode = true;

                if (document != null)
                {
                    filterElectronicDocument = document;

                    FilterElectronicDocument_GroupDocument[] Groups_Document =
                        document.GroupDocuments.Where(s => s.IsChecked).ToArray();

                    FilterElectronicDocument_GroupPolicy[] Groups_Policy =
                        document.GroupPolicys.Where(s => s.IsChecked).ToArray();

                    if ((Groups_Document != null && Groups_Document.Any()) || (Groups_Policy != null && Groups_Policy.Any()))
                    {
                        Icon_Filter.TextColor = colorLORNEVIACorporateBlue;
                        Label_Filter.TextColor = colorLORNEVIACorporateBlue;
                        Icon_Filter.Text = "\uE17B";

                        ListData_FilterElectronicDocument = new List<Model.ElectronicDocument.ElectronicDocument>();

                        // Both kinds checked: each document/policy pair adds its matches, so
                        // results are ordered by checked document group, then by checked policy
                        // group. Checking document tokens A, B and policy P adds A-with-P records,
                        // then B-with-P records.
                        if (Groups_Document != null && Groups_Document.Any() && Groups_Policy != null && Groups_Policy.Any())
                        {
                            foreach (FilterElectronicDocument_GroupDocument gd in Groups_Document)
                            {
                                foreach (FilterElectronicDocument_GroupPolicy gp in Groups_Policy)
                                {
                                    Model.ElectronicDocument.ElectronicDocument[] listDataByFormat =
                                        ListData_ElectronicDocument.Where(s => s.DocumentToken == gd.DocumentToken && s.PolicyToken == gp.PolicyToken)
                                            .ToArray();

                                    if (listDataByFormat != null && listDataByFormat.Any())
                                    {
                                        ListData_FilterElectronicDocument.AddRange(listDataByFormat);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only one of the two checked arrays can be non-empty in this branch,
                            // so at most one of these loops adds records and none appears twice.
                            if (Groups_Document != null && Groups_Document.Any())
                            {
                                foreach (FilterElectronicDocument_GroupDocument gd in Groups_Document)
                                {
                                    Model.ElectronicDocument.ElectronicDocument[] listDataByFormat =
                                        ListData_ElectronicDocument.Where(s => s.DocumentToken == gd.DocumentToken)
                                            .ToArray();

                                    if (listDataByFormat != null && listDataByFormat.Any())
                                    {
                                        ListData_FilterElectronicDocument.AddRange(listDataByFormat);
                                    }
                                }
                            }

                            if (Groups_Policy != null && Groups_Policy.Any())
                            {
                                foreach (FilterElectronicDocument_GroupPolicy gp in Groups_Policy)
                                {
                                    Model.ElectronicDocument.ElectronicDocument[] listDataByFormat =
                                        ListData_ElectronicDocument.Where(s => s.PolicyToken == gp.PolicyToken)
                                            .ToArray();

                                    if (listDataByFormat != null && listDataByFormat.Any())
                                    {
                                        ListData_FilterElectronicDocument.AddRange(listDataByFormat);
                                    }
                                }
                            }
                        }

                        // A filter that matches nothing empties the visible list but keeps filter
                        // mode on, so the tab stays marked as active.
                        if (ListData_FilterElectronicDocument != null && ListData_FilterElectronicDocument.Any())
                        {
                            dataBinding_ElectronicDocument.AddRangeClear(ListData_FilterElectronicDocument.Take(showDataRow));
                        }
                        else
                        {
                            dataBinding_ElectronicDocument.Clear();
                        }
                    }
                    else
                    {
                        ClearFilterCondition();
                    }
                }
                else
                {
                    // The thrown message is shown to the user by the catch block below.
                    throw new Exception("ไม่พบข้อมูล ElectronicDocument Filter");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        private async void EventClearFilter(Modal.FilterModal modal)
        {
            try
            {
                ClearFilterCondition();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Returns the page to the unfiltered state: drops the filter object, restores the inactive
        /// tab look and shows the first page of the full list again.
        /// </summary>
        private async void ClearFilterCondition()
        {
            IsFilterMode = false;
            filterElectronicDocument = null;
            Icon_Filter.TextColor = colorLORNEVIACorporateDarkBlue;
            Label_Filter.TextColor = colorLORNEVIACorporateDarkBlue;
            Icon_Filter.Text = "\uF0B0";

            if (ListData_ElectronicDocument != null && ListData_ElectronicDocument.Any())
            {
                dataBinding_ElectronicDocument.AddRangeClear(ListData_ElectronicDocument.Take(showDataRow));
            }
            else
            {
                dataBinding_ElectronicDocument.Clear();
            }
        }

        /// <summary>
        /// Appends the next page from whichever list is active. With 23 records: 10 are shown at
        /// first, the first event adds records 11 to 20, the next adds 21 to 23, and later events
        /// add nothing because 23 is not below 23.
        /// </summary>
        private async void ListElectronicDocument_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            try
            {
                if (IsBusy == false)
                {
                    IsBusy = true;

                    // The shown count doubles as the skip offset, which holds only while the bound
                    // collection is filled solely in showDataRow pages from the start of the
                    // active list.
                    int showDataCount = dataBinding_ElectronicDocument.Count();

                    if (IsFilterMode)
                    {
                        if (showDataCount < ListData_FilterElectronicDocument.Count())
                        {
                            await PopupExtension.ShowLoading();

                            await Task.Delay(500);

                            dataBinding_ElectronicDocument.AddRange(ListData_FilterElectronicDocument.Skip(showDataCount).Take(showDataRow));

                            await PopupExtension.HideLoading();
                        }
                    }
                    else
                    {
                        if (showDataCount < ListData_ElectronicDocument.Count())
                        {
                            await PopupExtension.ShowLoading();

                            await Task.Delay(500);

                            dataBinding_ElectronicDocument.AddRange(ListData_ElectronicDocument.Skip(showDataCount).Take(showDataRow));

                            await PopupExtension.HideLoading();
                        }
                    }

                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // Resetting the flag here keeps one failed append from blocking every later page.
                IsBusy = false;
                await PopupExtension.HideLoading();
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Opens the detail page for the tapped record, but only when an internet connection is
        /// reported.
        /// </summary>
        private async void ElectronicDocumentGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    await PopupExtension.ShowLoading();

                    TappedEventArgs args = (TappedEventArgs)e;

                    // The record arrives as the tap's command parameter; as yields null if it is
                    // not an ElectronicDocument, and that null is passed on to the detail page.
                    var dataObject = args.Parameter as Model.ElectronicDocument.ElectronicDocument;

                    await Navigation.PushAsync(new ElectronicDocumentDetail(dataObject));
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
                // Runs on the offline path too, even though no loading popup was shown there.
                await PopupExtension.HideLoading();
            }
        }


        /// <summary>
        /// The filter panel is visible only while there is loaded data to filter.
        /// </summary>
        private async void ShowFilter()
        {
            Panel_Filter.IsVisible = true;
        }

        private async void HideFilter()
        {
            Panel_Filter.IsVisible = false;
        }
    }
}
