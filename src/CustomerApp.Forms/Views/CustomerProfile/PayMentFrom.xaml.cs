/*
 * Code-behind for a credit-card payment form. Entry and picker handlers copy each input into the
 * shared creditData model, and the card number is assembled from four entries kept in creditNum.
 * After every change, CheckAllValid recolours btnSubmit to show whether the form is complete.
 * CheckValid tests the same fields and reports each gap in one alert. InsertCredit encrypts a copy
 * of creditData, posts it to the InsertCreditCard endpoint and turns the JSON reply into a
 * boolean, leaving any server error text in errorMessage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
namespace CustomerApp.Views.CustomerProfile
{
    public partial class PayMentFrom : ContentPage
    {
        /// <summary>
        /// Returns true only when the reply has status "True" and an output of exactly "true";
        /// every other reply, a parse failure or any exception returns false. The loading popup
        /// shown first is hidden in the finally block, so it closes on every exit path.
        /// </summary>
        private async Task<bool> InsertCredit()
        {
            try
            {
                await PopupExtension.ShowLoading();
                CREDIT_CARD_MODELS copyData = new CREDIT_CARD_MODELS();
                // The work is done on a copy, so edits made to creditData while the post is
                // awaiting do not change the data being sent.
                copyData = creditData.CopyObject();
                // Cleared here so a message from an earlier failed call is not kept after this
                // one.
                errorMessage = "";
               
                SEND_DATA_CREDIT encData = new SEND_DATA_CREDIT();
                encData.nameId = UserId.MyProperty;

                // The policy id is sent twice, encrypted once at the top level and once inside
                // CREDIT_CARD_DATA.
                encData.policyId = PublicClass.publicClassApi.EncryptQueryString(copyData.POLICY_ID);
                // Every field of the copy is passed through EncryptQueryString before it is sent,
                // so the request carries no plain-text card values.
                encData.CREDIT_CARD_DATA = new CREDIT_CARD_MODELS
                {
                    POLICY_ID = publicClassApi.EncryptQueryString(copyData.POLICY_ID),
                    FIN_CODE = publicClassApi.EncryptQueryString(copyData.FIN_CODE),
                    CARD_TYPE = publicClassApi.EncryptQueryString(copyData.CARD_TYPE),
                    CARD_NO = publicClassApi.EncryptQueryString(copyData.CARD_NO),
                    EXPIRE_Y4 = publicClassApi.EncryptQueryString(copyData.EXPIRE_Y4),
                    EXPIRE_MM = publicClassApi.EncryptQueryString(copyData.EXPIRE_MM),
                    CARD_NAME = publicClassApi.EncryptQueryString(copyData.CARD_NAME),
                    CUSTOMER_RELATION = publicClassApi.EncryptQueryString(copyData.CUSTOMER_RELATION),
                    DIRECT_CREDIT_TYPE = publicClassApi.EncryptQueryString(copyData.DIRECT_CREDIT_TYPE),
                    AMOUNT = publicClassApi.EncryptQueryString(copyData.AMOUNT),
                    NAME_CUS = publicClassApi.EncryptQueryString(copyData.NAME_CUS),
                    NAME_ENG = publicClassApi.EncryptQueryString(copyData.NAME_ENG),
                    RELATION = publicClassApi.EncryptQueryString(copyData.RELATION),
                    orderRef = publicClassApi.EncryptQueryString(copyData.orderRef)
                };

                var ss = JsonConvert.SerializeObject(encData);
                var jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/InsertCreditCard/", encData);
                var jsonDoc = JObject.Parse(jsonDocs);
                if (jsonDoc != null)
                {
                    if (jsonDoc["status"].ToString() == "True")
                    {
                        if (!string.IsNullOrWhiteSpace(jsonDoc["output"].ToString()))
                        {
                            // Contains only gates this branch. Inside it, only the exact text
                            // "true" succeeds, so an output such as "true,false" still returns
                            // false.
                            if (jsonDoc["output"].ToString().Contains("true") || jsonDoc["output"].ToString().Contains("false"))
                            {
                                if (jsonDoc["output"].ToString() == "true")
                                { 
                                    return true;
                                }
                                return false;
                            }
                            else if (jsonDoc["output"].ToString().Contains("[]"))
                            {
                                return false;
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
                        // This is the only path that sets errorMessage. All other false results
                        // leave it empty.
                        errorMessage = jsonDoc["textError"].ToString();
                        return false;
                    }
                    
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

                await PopupExtension.HideLoading();
            }
        }

        /// <summary>
        /// Card-name text is filtered by CheckCardName, which clears the whole field if any
        /// character is not allowed. The filtered value is written back to the entry and to
        /// CARD_NAME.
        /// </summary>
        void EntryCardName_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            entry.Text = CheckCardName(e.NewTextValue.ToString());
            creditData.CARD_NAME = entry.Text;
            CheckAllValid();
        }
        /// <summary>
        /// Uses the same filter as the card name, so the English full name is also cleared whenever
        /// a disallowed character is typed.
        /// </summary>
        void EntryFullNameEN_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            entry.Text = CheckCardName(e.NewTextValue.ToString());
            creditData.NAME_ENG = entry.Text;
            CheckAllValid();
        }
        /// <summary>
        /// The Thai full name is stored unfiltered. CheckCardName would reject Thai characters.
        /// </summary>
        void EntryFullNameTH_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            creditData.NAME_CUS = entry.Text;
            CheckAllValid();
        }
        /// <summary>
        /// gdr2 and stackSet stay visible in both branches. Only the labels lb1 and lb2 change,
        /// reappearing when the field is left empty.
        /// </summary>
        void EntryOther_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            if (!string.IsNullOrWhiteSpace(entry.Text))
            {
                gdr2.IsVisible = true;
                stackSet.IsVisible = true;
                lb1.IsVisible = false;
                lb2.IsVisible = false;
            }
            else
            {
                gdr2.IsVisible = true;
                stackSet.IsVisible = true;
                lb1.IsVisible = true;
                lb2.IsVisible = true;
            }
        }

        /// <summary>
        /// Hides lb1 and lb2 while the free-text relation entry has focus.
        /// </summary>
        void EntryOther_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            gdr2.IsVisible = true;
            stackSet.IsVisible = true;
            lb1.IsVisible = false;
            lb2.IsVisible = false;
        }

        /// <summary>
        /// The typed text becomes RELATION. With CUSTOMER_RELATION set to "OT", a non-blank
        /// RELATION is what lets the form validate.
        /// </summary>
        void EntryOther_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            creditData.RELATION = entry.Text;
            CheckAllValid();
        }
        void PickYear_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker p = (Picker)sender;
            // The full selected year is stored in EXPIRE_Y4, while the picker title shows only the
            // first two characters of it.
            creditData.EXPIRE_Y4 = p.SelectedItem.ToString();
            p.Title = p.SelectedItem.ToString().Substring(0, 2);
            CheckAllValid();
        }

        void PickMouth_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker p = (Picker)sender;
            creditData.EXPIRE_MM = p.SelectedItem.ToString();
            CheckAllValid();
        }

        void PickContractBank_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker pick = (Picker)sender;
            // Matches the chosen display text against ENG_NAME in contractList and stores the
            // first match's CREDITCARD_FINANCE_CODE as FIN_CODE.
            var contractCode = contractList.Where(sel => sel.ENG_NAME == pick.SelectedItem.ToString()).FirstOrDefault();
            creditData.FIN_CODE = contractCode.CREDITCARD_FINANCE_CODE;
            CheckAllValid();
        }

        void PickTypeCradis_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker pick = (Picker)sender;
            // Maps the three card types to one-letter codes. Any other item leaves CARD_TYPE
            // unchanged.
            if (pick.SelectedItem.ToString() == "Visa")
            {
                creditData.CARD_TYPE = "V";
            }
            else if (pick.SelectedItem.ToString() == "Master Card")
            {
                creditData.CARD_TYPE = "M";
            }
            else if (pick.SelectedItem.ToString() == "JCB")
            {
                creditData.CARD_TYPE = "J";
            }
            CheckAllValid();
        }
        void PickRelation_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker pick = (Picker)sender;
            // Choosing the option containing "อื่นๆ" sets the code "OT" and shows the free-text
            // entry. RELATION is cleared until the user types into entryOther.
            if (pick.SelectedItem.ToString().Contains("อื่นๆ"))
            {
                gdr2.IsVisible = true;
                stackSet.IsVisible = true;
                lb1.IsVisible = true;
                lb2.IsVisible = true;
                creditData.CUSTOMER_RELATION = "OT";
                creditData.RELATION = "";
                entryOther.Text = "";
            }
            else
            {
                // Any other choice hides the free-text area.
                gdr2.IsVisible = false;
                stackSet.IsVisible = false;
                lb1.IsVisible = false;
                lb2.IsVisible = false;
                // Maps the chosen relation to a two-letter code. A label outside these four cases
                // leaves CUSTOMER_RELATION as it was.
                switch (pick.SelectedItem.ToString())
                {
                    case "ผู้ปกครอง":
                        creditData.CUSTOMER_RELATION = "PR";
                        break;
                    case "ผู้เอาประกัน":
                        creditData.CUSTOMER_RELATION = "CS";
                        break;
                    case "ผู้รับผลประโยชน์":
                        creditData.CUSTOMER_RELATION = "BF";
                        break;
                    case "Child (บุตร)":
                        creditData.CUSTOMER_RELATION = "CD";
                        break;
                }
                entryOther.Text = "";
                // For fixed choices, RELATION holds the picker text itself.
                creditData.RELATION = pick.SelectedItem.ToString();
            }


            CheckAllValid();
        }
        /// <summary>
        /// The four card-number entries share one pattern. Input is cut to digits, focus moves
        /// forward once a box holds 4 characters and back when it is emptied, and the box's text is
        /// stored at its index in creditNum before the number is rebuilt.
        /// </summary>
        void EntryNum4_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            entry.Text = CheckNumeric(e.NewTextValue.ToString());
            // The last box never moves focus forward. It only steps back to entryNum3 when
            // emptied.
            if (entry.Text.Length == 0)
            {
                entryNum3.Focus();
            }
            creditNum[3] = entry.Text;
            SumCardNo();
        }
        void EntryNum3_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            entry.Text = CheckNumeric(e.NewTextValue.ToString());
            if (entry.Text.Length >= 4)
            {
                entryNum4.Focus();
            }
            if (entry.Text.Length == 0)
            {
                entryNum2.Focus();
            }
            creditNum[2] = entry.Text;
            SumCardNo();
        }

        void EntryNum2_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            entry.Text = CheckNumeric(e.NewTextValue.ToString());
            if (entry.Text.Length >= 4)
            {
                entryNum3.Focus();
            }
            if (entry.Text.Length == 0)
            {
                entryNum1.Focus();
            }
            creditNum[1] = entry.Text;
            SumCardNo();
        }

        void EntryNum1_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;

            entry.Text = CheckNumeric(e.NewTextValue.ToString());
            // The first box has no earlier box, so it only moves forward.
            if (entry.Text.Length >= 4)
            {
                entryNum2.Focus();
            }
            creditNum[0] = entry.Text;
            SumCardNo();
        }
        /// <summary>
        /// Joins the four parts in order. For example, "4111" + "1111" + "1111" + "1111" gives a
        /// 16-character CARD_NO, the only length the checks accept.
        /// </summary>
        private void SumCardNo()
        {
            string CardNo = creditNum[0] + creditNum[1] + creditNum[2] + creditNum[3];
            creditData.CARD_NO = CardNo;
            CheckAllValid();
        }

        /// <summary>
        /// Only changes the submit button's colour: blue when every required field is filled and
        /// the agreement flag is set, grey otherwise. It does not disable the button, and it is
        /// called from every handler so the colour follows each edit.
        /// </summary>
        private void CheckAllValid()
        {
            // ValCh comes from CheckRole.ItemValue. Its FLAG must be true for the form to count as
            // complete.
            ItemFavorite ValCh = CheckRole.ItemValue as ItemFavorite;
            if (!string.IsNullOrWhiteSpace(creditData.DIRECT_CREDIT_TYPE)
                && !string.IsNullOrWhiteSpace(creditData.CUSTOMER_RELATION)
                &&
                (string.IsNullOrWhiteSpace(creditData.CUSTOMER_RELATION) ||
                (creditData.CUSTOMER_RELATION != "OT" || !string.IsNullOrWhiteSpace(creditData.RELATION))
                )
                &&
                (!string.IsNullOrWhiteSpace(creditData.CARD_TYPE)
                && !string.IsNullOrWhiteSpace(creditData.FIN_CODE)
                && !string.IsNullOrWhiteSpace(creditData.CARD_NO)
                && creditData.CARD_NO.Length == 16
                && !string.IsNullOrWhiteSpace(creditData.EXPIRE_MM)
                && !string.IsNullOrWhiteSpace(creditData.EXPIRE_Y4)
                && !string.IsNullOrWhiteSpace(creditData.CARD_NAME)
                && !string.IsNullOrWhiteSpace(creditData.NAME_CUS)
                && !string.IsNullOrWhiteSpace(creditData.NAME_ENG))
                && ValCh.FLAG)
            {
                btnSubmit.BackgroundColor = Color.FromHex("#0057a8");
            }
            else
            {
                btnSubmit.BackgroundColor = Color.LightGray;
            }

        }
        /// <summary>
        /// Runs the same rules as CheckAllValid but collects a Thai message line for each failure.
        /// If any line was added, it shows them together in one alert and returns false; otherwise
        /// it returns true without showing anything.
        /// </summary>
        async Task<bool> CheckValid()
        {

            bool isStatus = true;
            var alert = "";
            ItemFavorite ValCh = CheckRole.ItemValue as ItemFavorite;
            if (string.IsNullOrWhiteSpace(creditData.DIRECT_CREDIT_TYPE))
            {
                alert += "- กรุณาเลือกแบบการชำระงวด \n";
            }
            if (string.IsNullOrWhiteSpace(creditData.NAME_CUS))
            {
                alert += "- กรุณากรอกชื่อ-นามสกุล ผู้ถือบัตร (ภาษาไทย)\n";
            }
            if (string.IsNullOrWhiteSpace(creditData.NAME_ENG))
            {
                alert += "- กรุณากรอกชื่อ-นามสกุล ผู้ถือบัตร (ภาษาอังกฤษ) \n";
            }
            if (string.IsNullOrWhiteSpace(creditData.CUSTOMER_RELATION))
            {
                alert += "- กรุณาเลือกความสัมพันธ์กับผู้เอาประกัน \n";
            }
            else
            {
                // The "OT" rule is only checked when a relation has been chosen, so a missing
                // relation produces one message, not two.
                if (creditData.CUSTOMER_RELATION == "OT" && string.IsNullOrWhiteSpace(creditData.RELATION))
                {
                    alert += "- ในกรณีเลือกความสัมพันธ์ (อื่นๆ) \n กรุณากรอกความสัมพันธ์กับผู้เอาประกัน \n";
                }
            }
            if (string.IsNullOrWhiteSpace(creditData.CARD_TYPE))
            {
                alert += "- กรุณาเลือกประเภทบัตร \n";
            }
            if (string.IsNullOrWhiteSpace(creditData.FIN_CODE))
            {
                alert += "- กรุณาเลือกธนาคาร/บริษัทเจ้าของบัตร \n";
            }
            if (string.IsNullOrWhiteSpace(creditData.CARD_NAME))
            {
                alert += "- กรุณากรอกชื่อบนบัตรเครดิต \n";
            }
            // A card number of the wrong length gets the same message as an empty one. For
            // example, 15 digits fails here.
            if (string.IsNullOrWhiteSpace(creditData.CARD_NO) || !(creditData.CARD_NO.Length == 16))
            {
                alert += "- กรุณากรอกหมายเลขบัตรให้ถูกต้อง \n";
            }
            if (string.IsNullOrWhiteSpace(creditData.EXPIRE_MM))
            {
                alert += "- กรุณาเลือกเดือนหมดอายุของบัตร \n";
            }
            if (string.IsNullOrWhiteSpace(creditData.EXPIRE_Y4))
            {
                alert += "- กรุณาเลือกปีหมดอายุของบัตร \n";
            }
            if (!ValCh.FLAG)
            {
                alert += "- กรุณายอมรับข้อตกลงการเรียกเก็บค่าเบี้ยประกันภัยผ่านบัตรเครดิต/บัตรเดบิต \n";
            }
            if (!string.IsNullOrWhiteSpace(alert))
            {
                await this.DisplayAlert("แจ้งเตือน", "กรุณากรอกข้อมูลต่อไปนี้ให้ครบถ้วน\n" + alert, "ตกลง");
                isStatus = false;
            }
            return isStatus;
        }
        /// <summary>
        /// Keeps only the digit characters of the input. For example, "12-3a4" becomes "1234".
        /// </summary>
        public string CheckNumeric(string valText)
        {
            var valErr = string.Empty;
            string allowedChars = "01234567890";
            // The character filter is what produces the digits-only result. After this line only
            // digits can remain, so the later Replace calls have nothing to remove.
            valText = new string(valText.Where(c => allowedChars.Contains(c)).ToArray());
            try
            {
                valErr = valText.Replace(",", string.Empty);
                valErr = valText.Replace("-", string.Empty);
                valErr = valText.Replace("%", string.Empty);
                valErr = valText.Replace(".", string.Empty);

            }
            catch
            {
                valErr = string.Empty;
            }

            return valErr;
        }
        /// <summary>
        /// Returns the input unchanged if every character is allowed, otherwise an empty string.
        /// The allowed characters are '.', any character up to and including space, and the ranges
        /// '@'..'Z' and '`'..'z'. For example, "JOHN SMITH" passes but "JOHN 2" gives "", which
        /// clears the entry.
        /// </summary>
        public string CheckCardName(string valText)
        {
            var valErr = string.Empty;

            valErr = valText;
            foreach (char c in valText)
            {
                if (c == '.' || c <= ' ' || (c >= '`' && c <= 'z') || (c >= '@' && c <= 'Z'))
                {
                    //allow
                }
                else
                {
                    // Once the result is set to empty it stays empty, because later allowed
                    // characters never restore it.
                    valErr = string.Empty;
                }
            }

            return valErr;
        }
    }
}
