using System.Collections.Generic;
using System.Linq;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using Xunit;

public class ProductPremiumTests
{
    [Fact]
    public void RecommendedProductsShowTheYearlyPremiumTheServerQuotesForTheirPlan()
    {
        IEnumerable<ProductRecommendationModel> cards = new List<ProductRecommendationModel>
        {
            new ProductRecommendationModel { PlanID = "HL10" },
            new ProductRecommendationModel { PlanID = "HL20" },
        };
        var quote = new V_PRODUCT_MODEL
        {
            V_PRODUCT_RECOMMEND_Collection = new List<V_PRODUCT_RECOMMEND> { new V_PRODUCT_RECOMMEND { PLAN_ID = "HL10", PREMIUM = 1234567m } }
        };

        ProductRecommendationUtility.ModifyProductPremium(ref cards, quote);

        Assert.Equal(new[] { "เบี้ยประกันปีละ 1,234,567 บาท", "เบี้ยประกันปีละ - บาท" }, cards.Select(c => c.Premium));
    }
}
