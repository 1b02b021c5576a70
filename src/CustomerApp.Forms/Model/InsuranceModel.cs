/*
 * Holds view data for policy cards and check-box lists. InsuranceModel carries a policy's
 * identifiers, display texts, button labels, payment flags, Eloan and Ewithdraw flags, and
 * credit-card payment results. InsuranceModel_EloanEwithdraw repeats the same fields without the
 * credit-card results and the UNL flag. The check-box classes pair a parent ID with a single child
 * item.
 */
using Xamarin.Forms;

namespace CustomerApp.Model
{
    class InsuranceModel
    {
        public string policY_ID { get; set; }
        public string InsuranceNumber { get; set; }
        public string InsuranceName { get; set; }
        public string InsuranceText1 { get; set; }
        public string InsuranceText2 { get; set; }
        public string InsuranceText3 { get; set; }
        public string InsuranceText4 { get; set; }
        public string InsuranceText5 { get; set; }
        public string PayLoan { get; set; }
        public string PayPremium { get; set; }
        public string PayPremiumFlag { get; set; }
        public string InsuranceButton1 { get; set; }
        public string InsuranceButton2 { get; set; }
        public string PREMIUM_NOTIC_TOKEN { get; set; }


        public string Flag_Eloan { get; set; }
        public string Eloan_verificationId { get; set; }
        public string Flag_Ewithdraw { get; set; }
        public string Ewithdraw_verificationId { get; set; }

        /// <summary>
        /// Booleans default to false, so an unset credit-card result reads as false, while the
        /// message strings stay null until set.
        /// </summary>
        public bool FlagPayPremium_ResultCreditCard { get; set; }

        public bool Premium_ResultCreditCard { get; set; }

        public string Premium_ResultCreditCardMessgae { get; set; }

        public bool Loan_ResultCreditCard { get; set; }

        public string Loan_ResultCreditCardMessgae { get; set; }

        public string InsuranceUNL_FLG { get; set; }
    }

    /// <summary>
    /// This class does not derive from InsuranceModel, so values move between the two only by
    /// copying field by field. The shared fields have identical names and types.
    /// </summary>
    class InsuranceModel_EloanEwithdraw
    {
        public string policY_ID { get; set; }
        public string InsuranceNumber { get; set; }
        public string InsuranceName { get; set; }
        public string InsuranceText1 { get; set; }
        public string InsuranceText2 { get; set; }
        public string InsuranceText3 { get; set; }
        public string InsuranceText4 { get; set; }
        public string InsuranceText5 { get; set; }
        public string PayLoan { get; set; }
        public string PayPremium { get; set; }
        public string PayPremiumFlag { get; set; }
        public string InsuranceButton1 { get; set; }
        public string InsuranceButton2 { get; set; }
        public string PREMIUM_NOTIC_TOKEN { get; set; }


        public string Flag_Eloan { get; set; }
        public string Eloan_verificationId { get; set; }
        public string Flag_Ewithdraw { get; set; }
        public string Ewithdraw_verificationId { get; set; }

    }

    #region Check CheckBox
    public class ItemCheckBox
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public bool FLAG { get; set; }
        public string MainID { get; set; }

        /// <summary>
        /// Sets every field to the value it would already hold by default: null strings and a false
        /// flag.
        /// </summary>
        public ItemCheckBox()
        {
            ID = null;
            MainID = null;
            Text = null;
            FLAG = false;
        }
    }

    public class MainItemCheckBox
    {
        public string ID { get; set; }

        public ItemCheckBox Items { get; set; }
        /// <summary>
        /// Creates Items so that a new MainItemCheckBox starts with a non-null Items. Items holds
        /// one ItemCheckBox, not a collection.
        /// </summary>
        public MainItemCheckBox()
        {
            ID = null;
            Items = new ItemCheckBox();
        }

    }
    #endregion
}
