/*
 * Shapes a valuation reply: the wrapper holds one ValuationData with the price, any promotion code
 * and bonus, the validity dates and the links to terms.
 */
namespace CustomerApp.Models;

#region ValuationResponse
public class ValuationResponse
{
    /// <summary>
    /// null! suppresses nullability warnings; Result stays null until something assigns it.
    /// </summary>
    public ValuationData Result { get; set; } = null!;
}

public class ValuationData
{
    public double Valuation { get; set; }
    public string? PromotionalCode { get; set; }
    public double PromotionalBonus { get; set; }
    public Guid? AppraisalSessionId { get; set; }
    public bool PromotionAppliedToValuation { get; set; }
    /// <summary>
    /// Read together with PromotionAppliedToValuation, which tells whether Valuation already
    /// includes the bonus.
    /// </summary>
    public double ValuationBeforePromotion { get; set; }
    public DateTime? PromotionStartDate { get; set; }
    public DateTime? PromotionEndDate { get; set; }
    public DateTime? ValuationValidUntil { get; set; }
    public double MileageUsedForValuation { get; set; }
    public string? CampaignTermsConditionsUrl { get; set; }
    public string? ValuationsAssumptionsUrl { get; set; }
    public string? PromoCodeAdditionalTerms { get; set; }
}
#endregion
