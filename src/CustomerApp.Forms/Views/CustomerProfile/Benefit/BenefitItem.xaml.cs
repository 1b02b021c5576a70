/*
 * Shows the customer's insurance benefits in six collapsible rows, one per coverage group.
 * OnAppearing checks the connection and, when nothing is cached, loads the coverage data once
 * through RefreshData. It then fills each row's labels, and ValidationData picks, for each row,
 * whether its "Ac" grid or its "UnAc" grid is visible. Tap handlers are attached once to expand or
 * collapse rows, open plan pages, external pages or the full benefits page, and start a phone
 * call. The shared FlagClick field gates most taps, and each FlagClick_RnAC field is true while
 * its row is collapsed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomerApp.Model;
using CustomerApp.Model.ElteRio;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;
using CustomerApp.Controls;

namespace CustomerApp.Views.CustomerProfile.Benefit
{
    public partial class BenefitItem : ContentPage
    {

        /// <summary>
        /// Runs each time the page appears, but the setup below runs only once per page instance.
        /// Every appearance after the first connected one returns at the Status_First check, so
        /// gesture recognizers are never added twice to the same views.
        /// </summary>
        protected override async void OnAppearing()
        {
            eventTracker.SetScreenName("insurance_benefits");
            base.OnAppearing();
            // When there is no connection, the popup is shown and the method returns before
            // Status_First is set, so the next appearance tries the whole setup again.
            if (!publicClassApi.CheckConnect())
            {
                await Navigation.PushPopupAsync(new PopUpInternetPage());
                return;
            }
            else
            {
                // Status_First becomes true on the first appearance that has a connection, and
                // every later appearance returns here.
                if (Status_First != true)
                {
                    Status_First = true;
                }
                else
                {
                    return;
                }
                // The tap handlers set a row's FlagClick_RnAC to false when it expands and back to
                // true when it collapses. Setup therefore continues only while all six rows are
                // collapsed; if any is false, nothing below runs.
                if (FlagClick_R1AC == true && FlagClick_R2AC == true && FlagClick_R3AC == true && FlagClick_R4AC == true && FlagClick_R5AC == true && FlagClick_R6AC == true)
                {

                }
                else
                {
                    return;
                }

                // dataPolicyBenefit is assigned only inside RefreshData, and only when the API
                // returns a non-null object. If the call returns null or throws, the six group
                // fields keep their previous values.
                if (dataPolicyBenefit == null)
                {
                    await RefreshData();
                }

                #region ROW_1

                // Each row block copies its group's GROUP_NAME, two header texts and
                // SUM_BENEFIT_DISPLAY into that row's labels. Rows 1 to 6 read LIFE, IPD,
                // DAILY_HOSPITAL_CASH, CI, TPD and PENSION, in that order.
                lbGROUP_NAME1.Text = LIFE_GROUP_DATA.GROUP_NAME;
                lbLEFT_HEADER1.Text = LIFE_GROUP_DATA.POLICY_LIST_LEFT_HEADER;
                lbRIGHT_HEADER1.Text = LIFE_GROUP_DATA.POLICY_LIST_LEFT_RIGHT_HEADER;
                lbR1AC.Text = LIFE_GROUP_DATA.SUM_BENEFIT_DISPLAY;

                #endregion

                #region ROW_2

                lbGROUP_NAME2.Text = IPD_GROUP_DATA.GROUP_NAME;
                lbLEFT_HEADER2.Text = IPD_GROUP_DATA.POLICY_LIST_LEFT_HEADER;
                lbRIGHT_HEADER2.Text = IPD_GROUP_DATA.POLICY_LIST_LEFT_RIGHT_HEADER;
                lbR2AC.Text = IPD_GROUP_DATA.SUM_BENEFIT_DISPLAY;

                #endregion

                #region ROW_3

                lbGROUP_NAME3.Text = DAILY_HOSPITAL_CASH_GROUP_DATA.GROUP_NAME;
                lbLEFT_HEADER3.Text = DAILY_HOSPITAL_CASH_GROUP_DATA.POLICY_LIST_LEFT_HEADER;
                lbRIGHT_HEADER3.Text = DAILY_HOSPITAL_CASH_GROUP_DATA.POLICY_LIST_LEFT_RIGHT_HEADER;
                lbR3AC.Text = DAILY_HOSPITAL_CASH_GROUP_DATA.SUM_BENEFIT_DISPLAY;

                #endregion

                #region ROW_4

                lbGROUP_NAME4.Text = CI_GROUP_DATA.GROUP_NAME;
                lbLEFT_HEADER4.Text = CI_GROUP_DATA.POLICY_LIST_LEFT_HEADER;
                lbRIGHT_HEADER4.Text = CI_GROUP_DATA.POLICY_LIST_LEFT_RIGHT_HEADER;
                lbR4AC.Text = CI_GROUP_DATA.SUM_BENEFIT_DISPLAY;

                #endregion

                #region ROW_5

                lbGROUP_NAME5.Text = TPD_GROUP_DATA.GROUP_NAME;
                lbLEFT_HEADER5.Text = TPD_GROUP_DATA.POLICY_LIST_LEFT_HEADER;
                lbRIGHT_HEADER5.Text = TPD_GROUP_DATA.POLICY_LIST_LEFT_RIGHT_HEADER;
                lbR5AC.Text = TPD_GROUP_DATA.SUM_BENEFIT_DISPLAY;

                #endregion

                #region ROW_6

                lbGROUP_NAME6.Text = PENSION_GROUP_DATA.GROUP_NAME;
                lbLEFT_HEADER6.Text = PENSION_GROUP_DATA.POLICY_LIST_LEFT_HEADER;
                lbRIGHT_HEADER6.Text = PENSION_GROUP_DATA.POLICY_LIST_LEFT_RIGHT_HEADER;
                lbR6AC.Text = PENSION_GROUP_DATA.SUM_BENEFIT_DISPLAY;

                #endregion

                // Runs after the labels are filled. ValidationData contains no await, so it
                // finishes synchronously before the handlers are attached.
                await ValidationData();

                // Row 1 toggle. On expand it clears ListBenefitGuaranteeForFamilies and rebuilds
                // one card per policy, so cards never pile up across repeated expands. The arrow
                // image is turned 180 degrees while the row is open and back to 0 when it closes.
                ImgR1AC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            if (FlagClick_R1AC == true)
                            {
                                ListBenefitGuaranteeForFamilies.Children.Clear();

                                foreach (PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA in LIFE_GROUP_DATA.POLICY_LIST)
                                {
                                    DisplayDATA_BENEFIT_R1AC_ARRAY(LIFE_GROUP_DATA, POLICY_LIST_DATA);
                                }
                                ItemR1AC.IsVisible = true;
                                FlagClick_R1AC = false;
                                ImgR1AC.Rotation = 180;
                               
                            }
                            else
                            {
                                ItemR1AC.IsVisible = false;
                                FlagClick_R1AC = true;
                                ImgR1AC.Rotation = 0;

                            }
                            // Unlike rows 2 to 6, this row sends its analytics event on both
                            // expand and collapse.
                            eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-insurance_type-ประกันชีวิต", "insureance_benefits", ""));

                        }


                    })
                });

                // Row 2 toggle over IPD_GROUP_DATA into ListBenefitMedical. FlagClick stays false
                // for the whole toggle, so other gated taps are ignored until it is restored
                // below.
                ImgR2AC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (FlagClick_R2AC == true)
                            {
                                ListBenefitMedical.Children.Clear();

                                foreach (PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA in IPD_GROUP_DATA.POLICY_LIST)
                                {
                                    DisplayDATA_BENEFIT_R2AC_ARRAY(IPD_GROUP_DATA, POLICY_LIST_DATA);
                                }
                                ItemR2AC.IsVisible = true;
                                FlagClick_R2AC = false;
                                ImgR2AC.Rotation = 180;
                            }
                            else
                            {
                                ItemR2AC.IsVisible = false;
                                FlagClick_R2AC = true;
                                ImgR2AC.Rotation = 0;
                                // Rows 2 to 6 send their analytics event only when a row is
                                // collapsed.
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-insurance_type-ประกันสุขภาพ", "insureance_benefits", ""));
                            }

                            FlagClick = true;
                        }


                    })
                });

                // Row 3 toggle: the same pattern over DAILY_HOSPITAL_CASH_GROUP_DATA into
                // ListBenefitIncomeCompensation.
                ImgR3AC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            if (FlagClick_R3AC == true)
                            {
                                ListBenefitIncomeCompensation.Children.Clear();

                                foreach (PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA in DAILY_HOSPITAL_CASH_GROUP_DATA.POLICY_LIST)
                                {
                                    DisplayDATA_BENEFIT_R3AC_ARRAY(DAILY_HOSPITAL_CASH_GROUP_DATA, POLICY_LIST_DATA);
                                }
                                ItemR3AC.IsVisible = true;
                                FlagClick_R3AC = false;
                                ImgR3AC.Rotation = 180;
                                   
                            }
                            else
                            {
                                ItemR3AC.IsVisible = false;
                                FlagClick_R3AC = true;
                                ImgR3AC.Rotation = 0;
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-insurance_type-ประกันชดเชยรายได้", "insureance_benefits", ""));
                            }

                            FlagClick = true;
                        }


                    })
                });
                // Row 4 toggle: the same pattern over CI_GROUP_DATA into ListBenefitSickness.
                ImgR4AC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (FlagClick_R4AC == true)
                            {
                                ListBenefitSickness.Children.Clear();

                                foreach (PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA in CI_GROUP_DATA.POLICY_LIST)
                                {
                                    DisplayDATA_BENEFIT_R4AC_ARRAY(CI_GROUP_DATA, POLICY_LIST_DATA);
                                }
                                ItemR4AC.IsVisible = true;
                                FlagClick_R4AC = false;
                                ImgR4AC.Rotation = 180;
                                
                            }
                            else
                            {
                                ItemR4AC.IsVisible = false;
                                FlagClick_R4AC = true;
                                ImgR4AC.Rotation = 0;
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-insurance_type-ประกันโรคร้ายแรง", "insureance_benefits", ""));
                            }

                            FlagClick = true;
                        }


                    })
                });
                // Row 5 toggle: the same pattern over TPD_GROUP_DATA into ListBenefitDisability.
                ImgR5AC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (FlagClick_R5AC == true)
                            {
                                ListBenefitDisability.Children.Clear();

                                foreach (PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA in TPD_GROUP_DATA.POLICY_LIST)
                                {
                                    DisplayDATA_BENEFIT_R5AC_ARRAY(TPD_GROUP_DATA, POLICY_LIST_DATA);
                                }
                                ItemR5AC.IsVisible = true;
                                FlagClick_R5AC = false;
                                ImgR5AC.Rotation = 180;
                            }
                            else
                            {
                                ItemR5AC.IsVisible = false;
                                FlagClick_R5AC = true;
                                ImgR5AC.Rotation = 0;
                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-insurance_type-ประกันทุพพลภาพถาวรสิ้นเชิง", "insureance_benefits", ""));
                            }
                            FlagClick = true;
                        }


                    })
                });

                // Row 6 toggle: the same pattern over PENSION_GROUP_DATA into ListBenefitRetire.
                ImgR6AC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;

                            if (FlagClick_R6AC == true)
                            {
                                ListBenefitRetire.Children.Clear();

                                foreach (PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA in PENSION_GROUP_DATA.POLICY_LIST)
                                {
                                    DisplayDATA_BENEFIT_R6AC_ARRAY(PENSION_GROUP_DATA, POLICY_LIST_DATA);
                                }
                                ItemR6AC.IsVisible = true;
                                FlagClick_R6AC = false;
                                ImgR6AC.Rotation = 180;
                                   
                            }
                            else
                            {
                                ItemR6AC.IsVisible = false;
                                FlagClick_R6AC = true;
                                ImgR6AC.Rotation = 0;

                                eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-insurance_type-ประกันบำนาญ", "insureance_benefits", ""));
                            }
                            FlagClick = true;
                        }


                    })
                });

              
                // The tabRnUnAC taps sit in the grids that ValidationData shows when a group has
                // no policies. They open a plan page with an empty V_CAL_PREM_MODEL. FlagClick is
                // restored only after PushAsync completes, which blocks double pushes.
                tabR1UnAC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            await Navigation.PushAsync(new InsurancePlan.GuaranteeForFamily(new V_CAL_PREM_MODEL() { }));
                            FlagClick = true;

                        }


                    })
                });
                tabR2UnAC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            await Navigation.PushAsync(new InsurancePlan.MedicalPrice(new V_CAL_PREM_MODEL() { }));
                            FlagClick = true;

                        }


                    })
                });
                tabR3UnAC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            // Opens an external page in the device browser. OpenUri is not
                            // awaited, so FlagClick is reset at once.
                            Device.OpenUri(new Uri("https://www.insurer.example/th/products/detail/41"));
                            FlagClick = true;

                        }


                    })
                });
                tabR4UnAC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            await Navigation.PushAsync(new InsurancePlan.Sickness(new V_CAL_PREM_MODEL() { }));
                            FlagClick = true;

                        }


                    })
                });
                tabR5UnAC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            Device.OpenUri(new Uri("https://www.insurer.example/th/products/11"));
                            FlagClick = true;
                        }
                    })
                });

                tabR6UnAC.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            await Navigation.PushAsync(new InsurancePlan.Retire(new V_CAL_PREM_MODEL() { }));
                            FlagClick = true;
                        }
                    })
                });

                // Pushes the full benefits page without animation, then sends the analytics event
                // once the push returns.
                btnViewFull.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        if (FlagClick == true)
                        {
                            FlagClick = false;
                            await Navigation.PushAsync(new Benefits(), false);

                            eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-see_all_insurance_policy", "insureance_benefits", ""));
                            FlagClick = true;
                        }


                    })
                });

                // This handler is not gated by FlagClick. On Android, the phone permission is
                // checked on every tap and stored in permisStatus. On other platforms the field is
                // not updated here, so whatever value it already holds decides whether the call
                // goes ahead.
                LbCall.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                        }

                        if (permisStatus == true)
                        {
                            // The number is converted to digits first. A blank result skips
                            // dialing, and the null-conditional call skips dialing when
                            // DependencyService has no IDialer registered for the platform.
                            var tel = PhonewordTranslator.ToNumber("020000000");
                            if (!string.IsNullOrWhiteSpace(tel))
                            {
                                var dialer = DependencyService.Get<IDialer>();
                                dialer?.makeCall(tel);
                            }
                        }


                    })
                });

            }
        }

        /// <summary>
        /// Shows the loading popup and fetches the coverage group. On a non-null result it caches
        /// the whole object and its six groups in the page fields that OnAppearing and the tap
        /// handlers read. An exception's message is shown in an alert, and the finally block hides
        /// the loading popup on success, failure or a null result alike.
        /// </summary>
        private async Task RefreshData()
        {
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the field writes,
                // DisplayAlert and HideLoading continue where the method started.
                await PopupExtension.ShowLoading().ConfigureAwait(true);
                PolicyHealthCoverageGroup dataObject = await publicClassApi.GetDataPolicyBenefitCoverage();
                // A null result leaves every field unchanged and shows no alert.
                if (dataObject != null)
                {
                    dataPolicyBenefit = dataObject;
                    LIFE_GROUP_DATA = dataObject.LIFE_GROUP;
                    IPD_GROUP_DATA = dataObject.IPD_GROUP;
                    DAILY_HOSPITAL_CASH_GROUP_DATA = dataObject.DAILY_HOSPITAL_CASH_GROUP;
                    TPD_GROUP_DATA = dataObject.TPD_GROUP;
                    CI_GROUP_DATA = dataObject.CI_GROUP;
                    PENSION_GROUP_DATA = dataObject.PENSION_GROUP;
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }
            finally
            {
                await PopupExtension.HideLoading().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// For each group, a POLICY_LIST that is non-null with at least one item shows GridnAc and
        /// hides GridnUnAc; a null or empty list does the reverse. For example, a
        /// PENSION_GROUP_DATA.POLICY_LIST with zero items makes Grid6UnAc visible. The method is
        /// marked async but awaits nothing, so it runs synchronously.
        /// </summary>
        private async Task ValidationData()
        {
            if (LIFE_GROUP_DATA.POLICY_LIST != null && LIFE_GROUP_DATA.POLICY_LIST.Any())
            {
                Grid1Ac.IsVisible = true;
                Grid1UnAc.IsVisible = false;
            }
            else
            {
                Grid1Ac.IsVisible = false;
                Grid1UnAc.IsVisible = true;
            }

            if (IPD_GROUP_DATA.POLICY_LIST != null && IPD_GROUP_DATA.POLICY_LIST.Any())
            {
                Grid2Ac.IsVisible = true;
                Grid2UnAc.IsVisible = false;
            }
            else
            {
                Grid2Ac.IsVisible = false;
                Grid2UnAc.IsVisible = true;
            }

            if (DAILY_HOSPITAL_CASH_GROUP_DATA.POLICY_LIST != null && DAILY_HOSPITAL_CASH_GROUP_DATA.POLICY_LIST.Any())
            {
                Grid3Ac.IsVisible = true;
                Grid3UnAc.IsVisible = false;
            }
            else
            {
                Grid3Ac.IsVisible = false;
                Grid3UnAc.IsVisible = true;
            }

            if (CI_GROUP_DATA.POLICY_LIST != null && CI_GROUP_DATA.POLICY_LIST.Any())
            {
                Grid4Ac.IsVisible = true;
                Grid4UnAc.IsVisible = false;
            }
            else
            {
                Grid4Ac.IsVisible = false;
                Grid4UnAc.IsVisible = true;
            }

            if (TPD_GROUP_DATA.POLICY_LIST != null && TPD_GROUP_DATA.POLICY_LIST.Any())
            {
                Grid5Ac.IsVisible = true;
                Grid5UnAc.IsVisible = false;
            }
            else
            {
                Grid5Ac.IsVisible = false;
                Grid5UnAc.IsVisible = true;
            }

            if (PENSION_GROUP_DATA.POLICY_LIST != null && PENSION_GROUP_DATA.POLICY_LIST.Any())
            {
                Grid6Ac.IsVisible = true;
                Grid6UnAc.IsVisible = false;
            }
            else
            {
                Grid6Ac.IsVisible = false;
                Grid6UnAc.IsVisible = true;
            }
        }

        /// <summary>
        /// Builds one card for one life-group policy and appends it to
        /// ListBenefitGuaranteeForFamilies. The row 1 handler calls it once per policy after
        /// clearing that list. The LIFE_GROUP_DATA parameter hides the field of the same name, so
        /// the card's tap uses the group passed in.
        /// </summary>
        private void DisplayDATA_BENEFIT_R1AC_ARRAY(PolicyHealthCoverageDetail LIFE_GROUP_DATA, PolicyHealthCoverageDetail_Policy POLICY_LIST_DATA)
        {
            // The outer GridRadius draws the rounded border, with 10 units of side margin, around
            // the blue inner grid.
            GridRadius GridRadius_1 = new GridRadius() { BorderWidth = 2, RoundedCornerRadius = 8, BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Start, BorderColor = Color.FromHex("#0057a8"), Margin = new Thickness(10, 0, 10, 0) };

            Grid Grid_1 = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.FromHex("#0057a8") };

            // The first column is a fixed 20-unit spacer. The two star columns split the remaining
            // width equally: the policy number goes on the left and the benefit text on the right.
            Grid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            Grid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid_1.RowDefinitions.Add(new RowDefinition { Height = 60 });

            // The BoxView fills the card's blue background across all three columns.
            BoxView BoxView_1 = new BoxView { BackgroundColor = Color.FromHex("#0057a8") };
            Grid_1.Children.Add(BoxView_1, 0, 0);
            Grid.SetColumnSpan(BoxView_1, 3);
            Grid.SetRowSpan(BoxView_1, 2);


            // On tablets both labels get a uniform margin of 12. On phones the policy number gets
            // 10 on every side, while the benefit text gets only a right margin of 20 so it lines
            // up at the card's right edge.
            Grid_1.Children.Add(new Label() { Text = POLICY_LIST_DATA.POLICY_NO, TextColor = Color.White, Style = (Style)Application.Current.Resources["labelHeaderStyle"], HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(12) : new Thickness(10) }, 1, 0);
            Grid_1.Children.Add(new Label() { Text = POLICY_LIST_DATA.BENEFIT_DISPLAY, TextColor = Color.White, Style = (Style)Application.Current.Resources["labelHeaderStyle"], HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, Margin = (Device.Idiom == TargetIdiom.Tablet) ? new Thickness(12) : new Thickness(0, 0, 20, 0) }, 2, 0);

            // Tapping a card opens BenefitItemDetail without animation, passing the policy id, the
            // group's POLICY_DETAIL_METHOD and COV_GROUP, the policy number and the title. The tap
            // is gated by FlagClick, and the analytics event carries the policy title.
            Grid_1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick == true)
                    {
                        FlagClick = false;
                        await Navigation.PushAsync(new BenefitItemDetail(POLICY_LIST_DATA.POLICY_ID, LIFE_GROUP_DATA.POLICY_DETAIL_METHOD, LIFE_GROUP_DATA.COV_GROUP, POLICY_LIST_DATA.POLICY_NO, POLICY_LIST_DATA.TITLE), false);
                        eventTracker.SendEvent("insurance_benefits", Utility.SetFirebaseAnalyticParam("click-policy_benefit_detail-ประกันชีวิต", "", POLICY_LIST_DATA.TITLE));
                        FlagClick = true;
                    }
                })

            });




            // The inner grid is nested in the bordered container before the card is added to the
            // row's list.
            GridRadius_1.Children.Add(Grid_1);

            ListBenefitGuaranteeForFamilies.Children.Add(GridRadius_1);
        }
    }
}
