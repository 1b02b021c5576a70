// Claim models the claim screens read (fields from the screens and the server stand-in's answers).
using System.Collections.Generic;

namespace CustomerApp.Model
{
    public class DetailClaimModel
    {
        public string policyNumber { get; set; }
        public string certNumber { get; set; }
        public string clmDocNo { get; set; }
        public string claimDate { get; set; }
        public string clmDocDate { get; set; }
        public string hqRcvDate { get; set; }
        public string stepDetail { get; set; }
        public string stepDetailDate { get; set; }
        public string isPolicyDetails { get; set; }
        public string payAmounts { get; set; }
        public string recieptAmounts { get; set; }
        public DetailClaim_DocumentRequestModel[] documentRequest { get; set; }
    }
}

namespace CustomerApp.Model
{
    public class DetailClaim_DocumentRequestModel
    {
        public string documentName { get; set; }
    }
}

namespace CustomerApp.Model
{
    public class CompensationClaimDetailModel
    {
        public string ClaimId { get; set; }
        public string ClaimDetail { get; set; }
        public double pay { get; set; }
        public string strpay { get; set; }
    }
}

namespace CustomerApp.Model
{
}

namespace CustomerApp.Views.CustomerProfile.Claims.ClaimMedical
{
    public class BenefitDetail
    {
        public string clmDocNo { get; set; }
        public string policyNumber { get; set; }
        public string certNumber { get; set; }
        public string benefitCode { get; set; }
        public string benefitName { get; set; }
        public string claimAmounts { get; set; }
        public string payAmounts { get; set; }
    }
}

namespace CustomerApp.Model
{
    public class ClaimDownloadModel
    {
        public string GROUP_ID { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACTIVE { get; set; }
        public List<ClaimDOCUMENT> DOCUMENT { get; set; }
    }

    public class ClaimDOCUMENT
    {
        public string DOC_ID { get; set; }
        public string GROUP_ID { get; set; }
        public string DOC_NAME { get; set; }
        public string URL { get; set; }
    }
}
