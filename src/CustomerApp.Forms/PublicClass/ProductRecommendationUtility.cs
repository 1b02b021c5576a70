/*
 * Fills the Premium text of each recommendation by looking up its PlanID among a product's
 * recommend records, writing the formatted premium between fixed text, or a dash when no record
 * matches.
 */
using CustomerApp.Model;
using System.Collections.Generic;
using System.Linq;

namespace CustomerApp.PublicClass
{
    public class ProductRecommendationUtility
    {
        public static void ModifyProductPremium(ref IEnumerable<ProductRecommendationModel> dataProductMatching , V_PRODUCT_MODEL dataProduct)
        {
            // When either list is null or empty nothing runs, and every Premium keeps its old
            // value.
            if (dataProductMatching != null && dataProductMatching.Any())
            {
                if (dataProduct != null && dataProduct.V_PRODUCT_RECOMMEND_Collection != null && dataProduct.V_PRODUCT_RECOMMEND_Collection.Any())
                {
                    foreach (var data in dataProductMatching)
                    {
                        // SingleOrDefault throws if two records share this PLAN_ID; no match
                        // yields null.
                        var productRecommendData = dataProduct.V_PRODUCT_RECOMMEND_Collection.Where(s => s.PLAN_ID == data.PlanID).SingleOrDefault();

                        if (productRecommendData != null)
                        {
                            data.Premium = "เบี้ยประกันปีละ " + PublicClassConvert.TextCommaInt(productRecommendData.PREMIUM.ToString()) + " บาท";
                        }
                        else
                        {
                            data.Premium = "เบี้ยประกันปีละ - บาท";
                        }
                    }
                }
            }
        }
    }
}
