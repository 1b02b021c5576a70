
/*
 * Holds payment request and response data. PaymentOptionModel keeps every value, amounts included,
 * as a string. PaymentRequest pairs customer and policy tokens with a payment type and option, and
 * PaymentResponse groups two payment arrays with a discount.
 */
namespace CustomerApp.Model
{
    public class PaymentOptionModel
    {
        public string planId { get; set; }
        public string payMode { get; set; }
        public string premium { get; set; }
        public string summ { get; set; }
        public string REF1 { get; set; }
        public string REF2 { get; set; }

        public string ORDER_REF { get; set; }

        public string Pay1 { get; set; }

        public string Pay2 { get; set; }

        public string AMOUNT { get; set; }

        public string COPS_ID { get; set; }

        public string AMOUNT_TYPE { get; set; }

        public string CREDIT_CARD_FLG { get; set; }
    }

    public class PaymentRequest
    {
        public string CustomerToken { get; set; }
        public string PolicyToken { get; set; }
        public string PaymentType { get; set; }
        public string PayOption { get; set; }
    }

    public class PaymentResponse
    {

        /// <summary>
        /// Both arrays stay null, not empty, until assigned.
        /// </summary>
        public V_PAYMENT_LIST[] Payments { get; set; }

        public V_CS_ONLINE_PAYMENT[] OnlinePayments { get; set; }

        public PAYMENT_DISCOUNT Discount { get; set; }

    }

}
