/*
 * Builds a credit-card direct-debit payment form from a payment option and a list of payment
 * parameters, then keeps a CREDIT_CARD_MODELS instance filled in as the user works through the
 * page. Both constructors cast their arguments, create that model and hand off to GenData, which
 * fills the header labels, lays out the deduction-type check boxes, fills the month and year
 * pickers and wires every event handler. The submit button runs CheckValid, then InsertCredit, and
 * either shows the stored errorMessage or moves to InsertCreditSuccess. The shared FlagClick field
 * stops the submit button and the condition link from running again while one of them is still
 * awaiting.
 */
using Plugin.Settings.Abstractions;
using Plugin.Share;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using CustomerApp.PublicClass;
using CustomerApp.Model;
using CustomerApp.Controls;
using static CustomerApp.Controller.MainControl;
using CustomerApp.Views.CustomerProfile.Payment;

namespace CustomerApp.Views.CustomerProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayMentFrom : ContentPage
    {
        /// <summary>
        /// The two deduction-type options (current instalment only, current and later instalments),
        /// bound to CheckType1 and CheckType2; their FLAG values decide which of them is selected.
        /// </summary>
        List<ItemCheckBox> LST;
        /// <summary>
        /// Title options built in GenData; nothing else in this part reads them.
        /// </summary>
        List<ItemCheckBox> LST2;
        List<V_CSTB_CONTRACT_COMPANY_MODEL> listDoc;
        /// <summary>
        /// The record that is filled in field by field and saved by InsertCredit; it is created in
        /// each constructor before GenData writes to it.
        /// </summary>
        CREDIT_CARD_MODELS creditData;
        PaymentOptionModel dataS;
        List<V_PAYMENT_PARAM> bankDataS;

        /// <summary>
        /// Held in a field so PopPage_Disappearing can read FlagPass from the same popup instance
        /// it subscribed to.
        /// </summary>
        PaymentPopupCondition popPage;

        string[] creditNum = new string[4];

        /// <summary>
        /// Shared by the submit button and the condition link, so a tap on either one is ignored
        /// while the other's awaited work is still running.
        /// </summary>
        bool FlagClick = true;

        List<V_CSTB_CONTRACT_COMPANY_MODEL> contractList;

        string errorMessage = "";
        /// <summary>
        /// Uses type "MUL", which matches neither "ONE" nor "UNL" in GenData, so both deduction
        /// options stay enabled and DIRECT_CREDIT_TYPE stays unset until the user taps one.
        /// </summary>
        public PayMentFrom(object data,object paymentData)
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);

            TabMenuModel = SetResposiveMainMenu(TabMenuModel, Navigation, "PayMentFrom", this, true,false,false);
            TabMenuModel.ShowHomeBtn = false;
            TabMenuModel.ShowBell = false;

            //เก็บข้อมูลที่ส่งผ่านมา (กรอกมาแล้ว)
            dataS = data as PaymentOptionModel;
            // The as casts give null for an argument of the wrong type; GenData then fails as soon
            // as it reads bankDataS[0] or dataS.ORDER_REF.
            bankDataS = paymentData as List<V_PAYMENT_PARAM>;

            //เก็บไว้ใช้ไว้ Save ข้อมูลตอนที่บันทึก
            creditData = new CREDIT_CARD_MODELS();

            GenData("MUL");
        }

        /// <summary>
        /// Lets the caller fix the deduction type: "ONE" or "UNL" locks the form to a single
        /// option, and any other value leaves both options open.
        /// </summary>
        public PayMentFrom(object data, object paymentData,string _type)
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);

            TabMenuModel = SetResposiveMainMenu(TabMenuModel, Navigation, "PayMentFrom", this, true, false, false);
            TabMenuModel.ShowHomeBtn = false;
            TabMenuModel.ShowBell = false;

            //เก็บข้อมูลที่ส่งผ่านมา (กรอกมาแล้ว)
            dataS = data as PaymentOptionModel;
            bankDataS = paymentData as List<V_PAYMENT_PARAM>;

            //เก็บไว้ใช้ไว้ Save ข้อมูลตอนที่บันทึก
            creditData = new CREDIT_CARD_MODELS();

            GenData(_type);

        }


        public void GenData(string _type)
        {
            // Only the first payment parameter is read, so the list must hold at least one entry;
            // its policy, amount and policy id become both the display values and the saved
            // values.
            lbPolicy.Text = bankDataS[0].POLICY;
            lbAmout.Text = PublicClassConvert.StringToMoney(bankDataS[0].SUM_AMOUNT);
            //set โหลด Policy AMT
            creditData.POLICY_ID = bankDataS[0].POLICY_ID;
            creditData.AMOUNT = bankDataS[0].SUM_AMOUNT;
            
            creditData.orderRef = dataS.ORDER_REF;

            // The acceptance check box starts unticked; PopPage_Disappearing later ticks this same
            // ItemFavorite object.
            CheckRole.ItemValue = new ItemFavorite() { FLAG = false, DESCRIPTION = "ยอมรับ" };

            // iOS tablets and phones get the same borders and differ only in picker margins: 10
            // units above and below on tablets, 8 on phones.
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                gdr1.BorderWidth = 1;
                gdr2.BorderWidth = 1;
                gdr3.BorderWidth = 1;
                gdr4.BorderWidth = 1;
                gdr5.BorderWidth = 1;
                gdr6.BorderWidth = 1;
                gdr0.BorderWidth = 1;
                gdr7.BorderWidth = 1;
                gdr8.BorderWidth = 1;
                gdr9.BorderWidth = 1;
                pickRelation.Margin = new Thickness(10, 10, 0, 10);
                pickTypeCradits.Margin = new Thickness(10, 10, 0, 10);
                pickContractBank.Margin = new Thickness(10, 10, 0, 10);
                pickMouth.Margin = new Thickness(0, 10, 0, 10);
                pickYear.Margin = new Thickness(0, 10, 0, 10);
                stackSet.Margin = new Thickness(0, 10, 0, 10);
            }

            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone)
            {
                gdr1.BorderWidth = 1;
                gdr2.BorderWidth = 1;
                gdr3.BorderWidth = 1;
                gdr4.BorderWidth = 1;
                gdr5.BorderWidth = 1;
                gdr6.BorderWidth = 1;
                gdr0.BorderWidth = 1;
                gdr7.BorderWidth = 1;
                gdr8.BorderWidth = 1;
                gdr9.BorderWidth = 1;
                pickRelation.Margin = new Thickness(10, 8, 0, 8);
                pickTypeCradits.Margin = new Thickness(10, 8, 0, 8);
                pickContractBank.Margin = new Thickness(10, 8, 0, 8);
                pickMouth.Margin = new Thickness(0, 8, 0, 8);
                pickYear.Margin = new Thickness(0, 8, 0, 8);
                stackSet.Margin = new Thickness(0, 8, 0, 8);
            }

            //การหักบัญชี 
            try
            {
                LST = new List<ItemCheckBox>();
                LST.Add(new ItemCheckBox() { Text = "เฉพาะงวดปัจจุบัน", FLAG = false});
                LST.Add(new ItemCheckBox() { Text = "งวดปัจจุบันและงวดต่อไป", FLAG = false});

                CheckType1.ItemValue = LST[0];
                CheckType2.ItemValue = LST[1];

                // A fixed type selects one option, disables both boxes and hides the second. For
                // "UNL" the first box is given the second item, so the one visible box shows the
                // later-instalments text while the saved type is "SCH".
                if (_type == "ONE")
                {
                    LST[0].FLAG = true;
                    // The value is cleared before it is set again because setting a bindable
                    // property to the object it already holds raises no change, so the box would
                    // not redraw its new FLAG.
                    CheckType1.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    CheckType1.SetValue(CustomCheckBoxCircle.ItemValueProperty, LST[0]);
                    CheckType1.IsEnabled = false;
                    CheckType2.IsEnabled = false;
                    CheckType2.IsVisible = false;
                    creditData.DIRECT_CREDIT_TYPE = "ONE";
                }

                if (_type == "UNL")
                {
                    LST[1].FLAG = true;
                    CheckType1.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                    CheckType1.SetValue(CustomCheckBoxCircle.ItemValueProperty, LST[1]);
                    CheckType1.IsEnabled = false;
                    CheckType2.IsEnabled = false;
                    CheckType2.IsVisible = false;
                    creditData.DIRECT_CREDIT_TYPE = "SCH";
                }

                LST2 = new List<ItemCheckBox>();
                LST2.Add(new ItemCheckBox() { Text = "นาย", FLAG = false});
                LST2.Add(new ItemCheckBox() { Text = "นางสาว", FLAG =  false});
                LST2.Add(new ItemCheckBox() { Text = "นาง", FLAG = false});

                entryNum1.TextChanged += EntryNum1_TextChanged;
                entryNum2.TextChanged += EntryNum2_TextChanged;
                entryNum3.TextChanged += EntryNum3_TextChanged;
                entryNum4.TextChanged += EntryNum4_TextChanged;
            }
            catch (Exception ex)
            {

            }

            CheckType1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Acts only when this option's FLAG is set when the command runs; it then
                    // clears the other option and redraws it, so at most one type is ticked, and
                    // stores "ONE".
                    if (LST[0].FLAG) ///งวดปัจจุบัน
                    {
                        LST[1].FLAG = false;      // งวดปัจจุบันและงวดต่อไป
                        CheckType2.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckType2.SetValue(CustomCheckBoxCircle.ItemValueProperty, LST[1]);
                        creditData.DIRECT_CREDIT_TYPE = "ONE";
                        CheckAllValid();
                    }
                })
            });

            CheckType2.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Mirror of the first option: clears the current-only option and stores "SCH".
                    if (LST[1].FLAG) ///งวดปัจจุบันและงวดต่อไป
                    {
                        LST[0].FLAG = false;      // งวดปัจจุบัน
                        CheckType1.ClearValue(CustomCheckBoxCircle.ItemValueProperty);
                        CheckType1.SetValue(CustomCheckBoxCircle.ItemValueProperty, LST[0]);
                        creditData.DIRECT_CREDIT_TYPE = "SCH";
                        CheckAllValid();
                    }
                })
            });

            btnSubmit.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {


                    //ปุ่ม Submit ไม่ให้ Click ซ้ำ
                    if (FlagClick)
                    {
                        FlagClick = false;
                        //เช็คความถูกต้องของ Valid 
                        bool validStatus = await CheckValid();

                        // When InsertCredit fails but leaves errorMessage empty, the else branch
                        // still runs and opens InsertCreditSuccess with false, so that page has to
                        // handle the failed result.
                        if (validStatus)
                        {
                            //ถ้าเป็น Valid ให้ Insert CREDIT เข้าไป

                            bool checkBool = await InsertCredit();

                            if (!checkBool && errorMessage != "")
                            {
                                await DisplayAlert("แจ้งเตือน", errorMessage, "ตกลง");

                                FlagClick = true;
                            }
                            else
                            {
                                await Navigation.PushAsync(new InsertCreditSuccess(checkBool, bankDataS));
                            }

                        }
                        // Re-enables the button after every path, including failed validation and
                        // the navigation above.
                        FlagClick = true;
                    }
                })
            });


            for (int i = 1; i <= 12; i++)
            {
                // The "D2" format pads to two digits, so the month picker shows 01 to 12; for
                // example, 3 becomes "03".
                pickMouth.Items.Add(i.ToString("D2"));
            }

            // Lists 20 years starting at the current one; if the current year is 2030, the entries
            // run from 2030 to 2049.
            for (int i = DateTime.Now.Year; i < DateTime.Now.Year + 20; i++)
            {
                pickYear.Items.Add(i.ToString());
            }


            LoadDataCompany();

            pickRelation.SelectedIndexChanged += PickRelation_SelectedIndexChanged;
            pickTypeCradits.SelectedIndexChanged += PickTypeCradis_SelectedIndexChanged;
            pickContractBank.SelectedIndexChanged += PickContractBank_SelectedIndexChanged;

            pickMouth.SelectedIndexChanged += PickMouth_SelectedIndexChanged;
            pickYear.SelectedIndexChanged += PickYear_SelectedIndexChanged;

            entryOther.TextChanged += EntryOther_TextChanged;
            entryOther.Focused += EntryOther_Focused;
            entryOther.Unfocused += EntryOther_Unfocused;

            entryFullNameTH.TextChanged += EntryFullNameTH_TextChanged;
            entryFullNameEN.TextChanged += EntryFullNameEN_TextChanged;

            entryCardName.TextChanged += EntryCardName_TextChanged;

            // Opens the terms popup; acceptance is picked up in PopPage_Disappearing once the
            // popup closes, not after this await returns.
            LbShowCondition.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    //ไม่ให้ Click ซ้ำ
                    if (FlagClick)
                    {
                        FlagClick = false;

                        popPage = new PaymentPopupCondition();
                        popPage.Disappearing += PopPage_Disappearing;

                        await Navigation.PushPopupAsync(popPage, true);

                        FlagClick = true;
                    }
                })
            });

            // Tapping the acceptance box only triggers revalidation; it does not open the terms
            // popup.
            CheckRole.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    CheckAllValid();
                })
            });

            // Taps on these frames and stacks focus the picker inside them, so the whole bordered
            // area opens the picker.
            gdr1.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    pickRelation.Focus();
                })
            });

            gdr3.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    pickTypeCradits.Focus();
                })
            });
            gdr4.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    pickContractBank.Focus();
                })
            });

            stkMonth.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    pickMouth.Focus();
                })
            });

            stkYear.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    pickYear.Focus();
                })
            });
            // On iOS, an arrow image is added to each picker container; gridRelation first gets an
            // auto-width column so the arrow sits in column 1 of row 0, next to the picker.
            if (Device.RuntimePlatform == Device.iOS)
            {

                gridRelation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                Image img1 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30 };
                gridRelation.Children.Add(img1, 1, 0);

                Image img2 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30 };
                stkTypeCredit.Children.Add(img2);

                Image img3 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30, HorizontalOptions = LayoutOptions.End };
                stkContractBank.Children.Add(img3);

                Image img4 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30, HorizontalOptions = LayoutOptions.End };
                stkMonth.Children.Add(img4);

                Image img5 = new Image { Source = "arrow", HeightRequest = 30, WidthRequest = 30, HorizontalOptions = LayoutOptions.End };
                stkYear.Children.Add(img5);
            }
        }

        private void PopPage_Disappearing(object sender, EventArgs e)
        {
            // FlagPass decides whether closing the popup counts as accepting the terms; when it
            // does not, the acceptance box is left as it was.
            if (popPage.FlagPass)
            {
                ItemFavorite f = CheckRole.ItemValue as ItemFavorite;

                f.FLAG = true;
                // The box is cleared and set again with the same object so it redraws with FLAG
                // now true, and CheckAllValid then sees the accepted terms.
                CheckRole.ClearValue(CustomCheckBox.ItemValueProperty);
                CheckRole.SetValue(CustomCheckBox.ItemValueProperty, f);

                CheckAllValid();
            }
        }
    }
}
