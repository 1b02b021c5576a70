// Missing own models of the insurance plan calculators: the CalRecommendProduct request and answer, the premiums the popups edit, rates, ages and occupations.
using System;
using System.Collections.Generic;

namespace CustomerApp.Model
{
    public partial class V_PRODUCT_MODEL
    {
        public ProcessResult ProcessResult { get; set; }
        public string MSG_NOTFOUND { get; set; }
        public long? PREMIUM_SAV_RECOMMAND_FIX { get; set; }
        public long? PREMIUM_FAM_RECOMMAND_FIX { get; set; }
        public long? SUMM_FAM_RECOMMAND_FIX { get; set; }
        public long? OLD_HEA_ROOM_RATE { get; set; }
        public long? OLD_CIS_SUM { get; set; }
        public V_TAX_DISCOUNT_MODEL V_TAX_DISCOUNT { get; set; }
    }

    public partial class V_PRODUCT_RECOMMEND
    {
        public long RECOMMEND_SUMM { get; set; }
        public long OLD_SUMM { get; set; }
        public int Sequene { get; set; }

        public V_PRODUCT_RECOMMEND SetSequene(int sequene)
        {
            Sequene = sequene;
            return this;
        }
    }

    public class V_CAL_PREM_MODEL
    {
        public string NAME_ID { get; set; }
        public string PRODUCT_GROUP { get; set; }
        public string SEX { get; set; }
        public long AGE { get; set; }
        public long? CHILD_AGE { get; set; }
        public long? INCOME_PER_MONTH { get; set; }
        public long? PREMIUM { get; set; }
        public long? PENSION_PER_MONTH { get; set; }
        public long? ROOM_RATE { get; set; }
        public long? SUMM { get; set; }
        public string SAVING_TIME { get; set; }
        public string MOTORCYCLE_USED { get; set; }
        public string OCP_GROUP { get; set; }
        public string OCP_TYPE { get; set; }
        public string OCP_CLASS { get; set; }
        public List<string> PLAN_IDs { get; set; }
    }

    public class V_TAX_DISCOUNT_MODEL
    {
        public long TAX_DISCOUNT_LIFE { get; set; }
        public long TAX_DISCOUNT_HEALTH { get; set; }
        public long TAX_DISCOUNT_PENSION { get; set; }
        public long LIMIT_TAX_LIFE_AND_HEALTH { get; set; }
        public long LIMIT_TAX_DISCOUNT_PENSION { get; set; }
    }

    public class PREMIUM_VALUE_MODEL : ICloneable
    {
        public long PremiumGua { get; set; }
        public long PremiumSave { get; set; }
        public long PremiumRe { get; set; }
        public long PremiumEdu { get; set; }
        public RATE_MODEL PremiumSick { get; set; }
        public RATE_MODEL PremiumMedical { get; set; }

        public object Clone() => MemberwiseClone();
    }

    public class RATE_MODEL
    {
        public long RATE_VALUE { get; set; }
        public string RATE_SHOW => PublicClass.PublicClassConvert.TextCommaInt(RATE_VALUE.ToString()) + " บาท";
    }

    public class PLAN_ID_MODEL
    {
        public string PLAND_ID { get; set; }
    }

    public class V_AGERANGE_DDL_MODEL
    {
        public ProcessResult ProcessResult { get; set; }
        public List<V_AGE_RANGE_MODEL> V_AGE_RANGE_Collection { get; set; }
    }

    public class V_AGE_RANGE_MODEL
    {
        public string AGE_RANGE { get; set; }
        public string VALUE { get; set; }
    }

    public class V_OCC_OUTPUT_MODEL
    {
        public ProcessResult ProcessResult { get; set; }
        public List<V_OCCUPATION_MODEL> V_OCCUPATION_Collection { get; set; }
    }

    public class V_OCCUPATION_MODEL
    {
        public string OCP_GROUP { get; set; }
        public string OCP_GROUP_DESC { get; set; }
        public string OCP_TYPE { get; set; }
        public string OCP_TYPE_DESC { get; set; }
        public string OCP_CLASS { get; set; }
    }

    public class V_OCCUPATION_GROUP_MODEL
    {
        public string OCP_GROUP { get; set; }
        public string OCP_GROUP_DESC { get; set; }
        public List<V_OCCUPATION_MODEL> OCP_TYPE { get; set; }
    }

    public class V_ROOM_RATE_MODEL
    {
        public ProcessResult ProcessResult { get; set; }
        public List<long> ROOM_RATE { get; set; }
    }
}
