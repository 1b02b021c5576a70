/*
 * Holds payment data: a transaction's option, order reference and status, plus a result envelope
 * wrapping a PaymentResult.
 */
using System;

namespace CustomerApp.Model
{
    public class MBankPaymentTran
    {
        public string PAY_OPTION { get; set; }        
        public string ORDER_REF { get; set; }
        public string PROCESS_STATUS { get; set; }        
    }

    public class PaymentResultModel_Res
    {
        public bool status { get; set; }
        public PaymentResult output { get; set; }
        public string textError { get; set; }
    }

    public class PaymentResult
    {
        public string orderRef { get; set; }

        public string reference1 { get; set; }

        public string reference2 { get; set; }

        /// <summary>
        /// Not nullable, so an absent amount reads as 0, whereas paymentDate stays null.
        /// </summary>
        public decimal paymentAmount { get; set; }

        public string paymentStatus { get; set; }

        public DateTime? paymentDate { get; set; }
    }   

}
