/*
 * Shows personal history statement entries fetched from a web API in a list that grows ten rows at
 * a time, with an optional filter by transaction type and policy. The full API result is kept in
 * ListData_PersonalHistoryStatement. Applying a filter copies the matching rows into
 * ListData_FilterPersonalHistoryStatement, and IsFilterMode decides which of the two lists
 * scrolling pages from. dataBinding_PersonalHistoryStatement is the collection bound to the view,
 * so each load, refresh, filter and clear rewrites it with the first showDataRow rows. Filter
 * choices come back from FilterModal through MessagingCenter, and tapping a row fetches its detail
 * and opens a page chosen by its transaction type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CustomerApp.Model.PersonalHistoryStatement;
using static CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatementDetail;
using CustomerApp.Model.PersonalHistoryStatement.TransactionDetail;
using CustomerApp.Controller;
using Xamarin.Essentials;

namespace CustomerApp.Views.PersonalHistoryStatement
{
    public partial class ListPersonalHistoryStatement : ContentPage
    {
        /// <summary>
        /// Collection bound to the list view. It holds a leading slice of whichever source list is
        /// active and grows by up to showDataRow rows on each scroll threshold.
        /// </summary>
        ObservableCollection<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement> dataBinding_PersonalHistoryStatement = new ObservableCollection<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement>();
        /// <summary>
        /// Full result of the last API call. It is replaced on the initial load and on each
        /// refresh, and filters are always computed from it.
        /// </summary>
        List<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement> ListData_PersonalHistoryStatement = new List<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement>();
        /// <summary>
        /// Rows matching the current filter, rebuilt from an empty list on each apply. It is only
        /// read while IsFilterMode is true.
        /// </summary>
        List<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement> ListData_FilterPersonalHistoryStatement = new List<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement>();

        /// <summary>
        /// Filter model passed to FilterModal. While it is null, the next filter tap rebuilds its
        /// groups from the current data; ClearFilterCondition sets it back to null.
        /// </summary>
        CustomerApp.Model.PersonalHistoryStatement.FilterPersonalHistoryStatement filterPersonalHistoryStatement = null;

        /// <summary>
        /// Guards the threshold handler so overlapping scroll events do not append the same slice
        /// twice.
        /// </summary>
        bool IsBusy = false;
        /// <summary>
        /// Set at the start of each ApplyFilter message and reset by ClearFilterCondition; paging
        /// and pull-to-refresh both branch on it.
        /// </summary>
        bool IsFilterMode = false;
        /// <summary>
        /// Page size. For example, 25 rows are shown as 10, then 20, then 25 as the user scrolls.
        /// </summary>
        const int showDataRow = 10;

        public ListPersonalHistoryStatement()
        {
            // Both colors are read from the application resources so the filter icon and label can
            // be recolored later; the cast expects each resource to be a Color.
            colorLORNEVIACorporateBlue = (Color)Application.Current.Resources["LORNEVIACorporateBlue"];
            colorLORNEVIACorporateDarkBlue = (Color)Application.Current.Resources["LORNEVIACorporateDarkBlue"];

            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // Builds the responsive tab menu for this page from its navigation and a key naming
            // this section.
            TabMenuModel = CustomerApp.Controller.MainControl.SetResposiveMainMenu(TabMenuModel, this.Navigation, "PersonalHistoryStatement", this, true, false, false);
            ResultPersonalHistoryStatement.ItemsSource = dataBinding_PersonalHistoryStatement;

            // These subscriptions let FilterModal report the user's choice back to this page.
            // ApplyFilter carries the edited filter model, and ClearFilter carries nothing.
            MessagingCenter.Subscribe<FilterModal, CustomerApp.Model.PersonalHistoryStatement.FilterPersonalHistoryStatement>(this, "ApplyFilter", EventApplyFilter);
            MessagingCenter.Subscribe<FilterModal>(this, "ClearFilter", EventClearFilter);

            // The initial load is posted to the main thread, so it runs after the constructor
            // returns. It waits 500 ms, fetches the full list and shows the first page.
            MainThread.BeginInvokeOnMainThread(new Action(async () =>
            {
                await Task.Delay(500);

                try
                {
                    await PopupExtension.ShowLoading();

                    ListData_PersonalHistoryStatement = await publicClassApi.WebApiListPersonalHistoryStatement();

                    // A null or empty result clears the list and hides the filter panel, so there
                    // is nothing to filter.
                    if (ListData_PersonalHistoryStatement != null && ListData_PersonalHistoryStatement.Any())
                    {
                        dataBinding_PersonalHistoryStatement.AddRangeClear(ListData_PersonalHistoryStatement.Take(showDataRow));
                        ShowFilter();
                    }
                    else
                    {
                        dataBinding_PersonalHistoryStatement.Clear();
                        HideFilter();
                    }
                }
                catch (Exception ex)
                {
                    // Errors appear as an alert, and the finally block hides the loading popup
                    // whether or not the fetch succeeded.
                    await DisplayAlert("Alert", ex.Message, "OK");
                }
                finally
                {
                    await PopupExtension.HideLoading();
                }
            }));

            // Pull-to-refresh reloads from the API. The threshold handler is detached while the
            // collection is being replaced and attached again in the finally block.
            this.PanelRefresh_PersonalHistoryStatement.Command = new Command(async () =>
            {
                ResultPersonalHistoryStatement.RemainingItemsThresholdReached -= ListPersonalHistoryStatement_RemainingItemsThresholdReached;

                try
                {
                    // In filter mode, refresh first asks for confirmation. Declining leaves the
                    // filtered rows and the old data as they are and only stops the spinner.
                    if (IsFilterMode)
                    {
                        bool answer = await DisplayAlert("Warning", "ท่านต้องการยกเลิกการค้นหาแบบละเอียด" + Environment.NewLine + "ใช่หรือไม่?", "ตกลง", "ยกเลิก");

                        if (answer)
                        {
                            //Clear Filter
                            ClearFilterCondition();

                            // ClearFilterCondition has already reset the view to the old data;
                            // this fetch then replaces it with fresh rows.
                            ListData_PersonalHistoryStatement = await publicClassApi.WebApiListPersonalHistoryStatement();

                            if (ListData_PersonalHistoryStatement != null && ListData_PersonalHistoryStatement.Any())
                            {
                                dataBinding_PersonalHistoryStatement.AddRangeClear(ListData_PersonalHistoryStatement.Take(showDataRow));
                                ShowFilter();
                            }
                            else
                            {
                                dataBinding_PersonalHistoryStatement.Clear();
                                HideFilter();
                            }
                        }
                    }
                    else
                    {
                        // Outside filter mode, refresh is a plain reload with the same
                        // empty-result handling as the initial load.
                        ListData_PersonalHistoryStatement = await publicClassApi.WebApiListPersonalHistoryStatement();

                        if (ListData_PersonalHistoryStatement != null && ListData_PersonalHistoryStatement.Any())
                        {
                            dataBinding_PersonalHistoryStatement.AddRangeClear(ListData_PersonalHistoryStatement.Take(showDataRow));
                            ShowFilter();
                        }
                        else
                        {
                            dataBinding_PersonalHistoryStatement.Clear();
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
                    ResultPersonalHistoryStatement.RemainingItemsThresholdReached += new EventHandler(ListPersonalHistoryStatement_RemainingItemsThresholdReached);
                }

                // Runs after the finally block, so the spinner stops whether the reload succeeded,
                // failed or was declined.
                this.PanelRefresh_PersonalHistoryStatement.IsRefreshing = false;
            });
        }

        /// <summary>
        /// Builds the filter model from the loaded data and opens FilterModal with it. The groups
        /// are computed only while filterPersonalHistoryStatement is null, so reopening the modal
        /// reuses the existing model. When no data is loaded, no modal opens.
        /// </summary>
        private async void TabFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                await PopupExtension.ShowLoading();

                if (ListData_PersonalHistoryStatement != null && ListData_PersonalHistoryStatement.Any())
                {
                    if (filterPersonalHistoryStatement == null)
                    {
                        filterPersonalHistoryStatement = new CustomerApp.Model.PersonalHistoryStatement.FilterPersonalHistoryStatement();

                        // One entry per distinct TransactionTypeToken, titled by the first row's
                        // TransactionTitle and sorted by that title. For example, rows with tokens
                        // A, B, A give two entries.
                        filterPersonalHistoryStatement.GroupTransactionTypes = ListData_PersonalHistoryStatement
                                                                .GroupBy(s => s.TransactionTypeToken)
                                                                .Select(s => new CustomerApp.Model.PersonalHistoryStatement.FilterPersonalHistoryStatement_GroupTransactionType
                                                                {
                                                                    TransactionTypeToken = s.Key,
                                                                    TransactionTypeTitle = s.First().TransactionTitle,
                                                                })
                                                                .OrderBy(s => s.TransactionTypeTitle)
                                                                .ToArray();

                        // Rows whose PolicyToken fails IsNotNull are left out, so they add no
                        // policy choice. Each remaining token gives one entry titled by its first
                        // row's PolicyNo and sorted by that number.
                        filterPersonalHistoryStatement.GroupPolicys = ListData_PersonalHistoryStatement
                                                                .Where(s => s.PolicyToken.IsNotNull())
                                                                .GroupBy(s => s.PolicyToken)
                                                                .Select(s => new CustomerApp.Model.PersonalHistoryStatement.FilterPersonalHistoryStatement_GroupPolicy
                                                                {
                                                                    PolicyToken = s.Key,
                                                                    PolicyTitle = s.First().PolicyNo,
                                                                })
                                                                .OrderBy(s => s.PolicyTitle)
                                                                .ToArray();
                    }

                    // The result comes back through the ApplyFilter or ClearFilter message, not
                    // through this call.
                    await Navigation.PushModalAsync(new FilterModal(filterPersonalHistoryStatement));
                }
            }
            catch (Exception ex)
            {
                // HideLoading runs here and again in finally, so the popup is hidden before the
                // alert is shown.
                IsBusy = false;
                await PopupExtension.HideLoading();
                await DisplayAlert("Alert", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Scroll handler that appends the next showDataRow rows from the active list, starting at
        /// the current count. For example, with 10 rows shown and 23 filtered rows,
        /// Skip(10).Take(10) adds rows 11 to 20 and the next call adds 21 to 23. After that, the
        /// count check stops further loads.
        /// </summary>
        private async void ListPersonalHistoryStatement_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;

                    int showDataCount = dataBinding_PersonalHistoryStatement.Count();

                    if (IsFilterMode)
                    {
                        if (showDataCount < ListData_FilterPersonalHistoryStatement.Count())
                        {
                            // The loading popup stays up through a 500 ms pause before the slice
                            // is appended.
                            await PopupExtension.ShowLoading();
                            await Task.Delay(500);
                            dataBinding_PersonalHistoryStatement.AddRange(ListData_FilterPersonalHistoryStatement.Skip(showDataCount).Take(showDataRow));
                            await PopupExtension.HideLoading();
                        }
                    }
                    else
                    {
                        if (showDataCount < ListData_PersonalHistoryStatement.Count())
                        {
                            await PopupExtension.ShowLoading();
                            await Task.Delay(500);
                            dataBinding_PersonalHistoryStatement.AddRange(ListData_PersonalHistoryStatement.Skip(showDataCount).Take(showDataRow));
                            await PopupExtension.HideLoading();
                        }
                    }

                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Handles a row tap. The tapped row arrives as the gesture parameter, its TransactionToken
        /// is used to fetch the detail, and the detail's TransactionType picks which page to push.
        /// </summary>
        private async void PersonalHistoryStatementGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Without a connection, the API call is skipped and a notice is shown instead.
                if (Utility.CheckInternetConnection())
                {
                    await PopupExtension.ShowLoading();

                    var args = e as TappedEventArgs;

                    // If the parameter is of another type, the cast yields null and the next line
                    // throws, which ends in the alert.
                    CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement document = args.Parameter as CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement;

                    PersonalHistoryStatementDetail detail = await publicClassApi.WebApiPersonalHistoryStatementDetail(document.TransactionToken);

                    // A null detail pushes no page, and the loading popup is still hidden in
                    // finally.
                    if (detail != null)
                    {
                        string transactionType = detail.TransactionType;

                        switch (transactionType)
                        {
                            case "NewBisApplication":
                                // Turns detail.TransactionDetail into the concrete model by
                                // serializing it with Newtonsoft.Json and deserializing the result
                                // as the target type. Every case below repeats this pattern with
                                // its own model and page.
                                var JS_NewBisApplication = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var responseNewBisApplication = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.NewBisApplication>(JS_NewBisApplication);
                                await Navigation.PushAsync(new ApplicationDetail(responseNewBisApplication));
                                break;

                            case "NewBisPolicy":
                                var JS_NewBisPolicy = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var responseNewBisPolicy = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.NewBisPolicy>(JS_NewBisPolicy);
                                await Navigation.PushAsync(new PolicyDetail(responseNewBisPolicy));
                                break;

                            case "ClaimHistory":
                                var JS_ClaimHistory = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var responseClaimHistory = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.ClaimHistory>(JS_ClaimHistory);
                                await Navigation.PushAsync(new ClaimHistory(responseClaimHistory));
                                break;

                            case "PaymentPremium":
                                var JS_PaymentPremium = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var responsePaymentPremium = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.PaymentPremium>(JS_PaymentPremium);
                                await Navigation.PushAsync(new PaymentPremium(responsePaymentPremium));
                                break;

                            case "PolicyPayDividend":
                                var JS_PolicyPayDividend = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var responsePolicyPayDividend = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.PolicyPayDividend>(JS_PolicyPayDividend);
                                await Navigation.PushAsync(new PayDividend(responsePolicyPayDividend));
                                break;

                            case "PolicyPayMaturity":
                                var JS_PolicyPayMaturity = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var responsePolicyPayMaturity = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.PolicyPayMaturity>(JS_PolicyPayMaturity);
                                await Navigation.PushAsync(new PayMaturity(responsePolicyPayMaturity));
                                break;
                            case "eService":
                                var JS_eService = JsonConvert.SerializeObject(detail.TransactionDetail);
                                var response_eService = JsonConvert.DeserializeObject<CustomerApp.Model.PersonalHistoryStatement.TransactionDetail.eService>(JS_eService);
                                await Navigation.PushAsync(new eService(response_eService));
                                break;

                            // Any other transaction type string throws, and the catch shows it as
                            // an alert instead of navigating.
                            default:
                                throw new Exception("Transaction Type Invalid");
                        }

                        transactionType = null;

                        args = null;
                        document = null;
                        detail = null;
                    }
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
                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Handles the ApplyFilter message. It stores the returned model, collects the checked
        /// transaction types and policies, and builds the filtered list from the full list. When
        /// nothing is checked, it falls back to ClearFilterCondition.
        /// </summary>
        private async void EventApplyFilter(FilterModal modal, CustomerApp.Model.PersonalHistoryStatement.FilterPersonalHistoryStatement document)
        {
            try
            {
                this.IsFilterMode = true;

                if (document != null)
                {
                    this.filterPersonalHistoryStatement = document;

                    var filterTransactionType = document.GroupTransactionTypes?.Where(s => s.IsChecked).ToArray();
                    var filterPolicy = document.GroupPolicys?.Where(s => s.IsChecked).ToArray();

                    // At least one checked item in either group switches the filter icon and label
                    // to the active color and glyph.
                    if ((filterTransactionType != null && filterTransactionType.Any()) || (filterPolicy != null && filterPolicy.Any()))
                    {
                        Icon_Filter.TextColor = colorLORNEVIACorporateBlue;
                        Label_Filter.TextColor = colorLORNEVIACorporateBlue;
                        Icon_Filter.Text = "\uE17B";

                        ListData_FilterPersonalHistoryStatement = new List<CustomerApp.Model.PersonalHistoryStatement.PersonalHistoryStatement>();

                        // When both groups have checked items, a row must match one checked type
                        // and one checked policy. Each pair is queried and its rows appended, so
                        // types A, B with policy P give the (A,P) rows and then the (B,P) rows, in
                        // the order of the checked lists rather than the original order.
                        if (filterTransactionType != null && filterTransactionType.Any() && filterPolicy != null && filterPolicy.Any())
                        {
                            foreach (var transactionType in filterTransactionType)
                            {
                                foreach (var policy in filterPolicy)
                                {
                                    var mapping = ListData_PersonalHistoryStatement
                                                  .Where(s => s.TransactionTypeToken == transactionType.TransactionTypeToken && s.PolicyToken == policy.PolicyToken)
                                                  .ToArray();

                                    if (mapping != null && mapping.Any())
                                    {
                                        ListData_FilterPersonalHistoryStatement.AddRange(mapping);
                                    }

                                    mapping = null;
                                }
                            }
                        }
                        else if (filterTransactionType != null && filterTransactionType.Any())
                        {
                            // When only types are checked, rows of any checked type are appended
                            // one type at a time.
                            foreach (var transactionType in filterTransactionType)
                            {
                                var mapping = ListData_PersonalHistoryStatement
                                                  .Where(s => s.TransactionTypeToken == transactionType.TransactionTypeToken)
                                                  .ToArray();

                                if (mapping != null && mapping.Any())
                                {
                                    ListData_FilterPersonalHistoryStatement.AddRange(mapping);
                                }

                                mapping = null;
                            }
                        }
                        else if (filterPolicy != null && filterPolicy.Any())
                        {
                            // When only policies are checked, rows for any checked policy are
                            // appended one policy at a time.
                            foreach (var policy in filterPolicy)
                            {
                                var mapping = ListData_PersonalHistoryStatement
                                              .Where(s => s.PolicyToken == policy.PolicyToken)
                                              .ToArray();

                                if (mapping != null && mapping.Any())
                                {
                                    ListData_FilterPersonalHistoryStatement.AddRange(mapping);
                                }

                                mapping = null;
                            }
                        }

                        // A filter that matches nothing empties the list but keeps filter mode on,
                        // so scrolling then pages from the empty filtered list and adds nothing.
                        if (ListData_FilterPersonalHistoryStatement != null && ListData_FilterPersonalHistoryStatement.Any())
                        {
                            dataBinding_PersonalHistoryStatement.AddRangeClear(ListData_FilterPersonalHistoryStatement.Take(showDataRow));
                        }
                        else
                        {
                            dataBinding_PersonalHistoryStatement.Clear();
                        }
                    }
                    else
                    {
                        // Having no checked item in either group is handled the same way as the
                        // ClearFilter message.
                        ClearFilterCondition();
                    }

                    filterTransactionType = null;
                    filterPolicy = null;
                }
                else
                {
                    // A null model ends in the alert, and IsFilterMode has already been set to
                    // true above.
                    throw new Exception("ไม่พบข้อมูล ElectronicDocument Filter");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Handles the ClearFilter message from FilterModal by resetting through
        /// ClearFilterCondition.
        /// </summary>
        private async void EventClearFilter(FilterModal modal)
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
        /// Leaves filter mode and drops the filter model, so the next filter tap rebuilds its
        /// groups from the current data. It then restores the inactive icon color and glyph and
        /// shows the first page of the full list again.
        /// </summary>
        async void ClearFilterCondition()
        {
            this.IsFilterMode = false;
            this.filterPersonalHistoryStatement = null;

            Icon_Filter.TextColor = colorLORNEVIACorporateDarkBlue;
            Label_Filter.TextColor = colorLORNEVIACorporateDarkBlue;
            Icon_Filter.Text = "\uF0B0";

            if (ListData_PersonalHistoryStatement != null && ListData_PersonalHistoryStatement.Any())
            {
                dataBinding_PersonalHistoryStatement.AddRangeClear(ListData_PersonalHistoryStatement.Take(showDataRow));
            }
            else
            {
                dataBinding_PersonalHistoryStatement.Clear();
            }
        }

        /// <summary>
        /// Shows or hides the filter panel; these methods await nothing, so they finish
        /// synchronously.
        /// </summary>
        async void ShowFilter() { Panel_Filter.IsVisible = true; }

        async void HideFilter() { Panel_Filter.IsVisible = false; }
    }
}
