
/*
 * Holds one claim history row. ClaimDate and claimDate differ only in case and are two separate
 * properties.
 */
namespace CustomerApp.Model
{
    class HistoryClaimModel
    {
        public int IDClaim { get; set; }
        public string ClaimNumber { get; set; }
        public string ClaimDate { get; set; }
        public string ClaimPay { get; set; }

        public string nameCode { get; set; }
        public string clmDocNo { get; set; }
        public string claimDate { get; set; }
        public string recieptAmounts { get; set; }
    }
}
