// Stand-in for the insurer's open services: hospitals, activities, e-magazine, insurance plan calculators, messages.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace CustomerApp.Server
{
    public partial class Server
    {
        static int Age(string birth) { var d = DateTime.Parse(birth); var a = DateTime.Today.Year - d.Year; return d.AddYears(a) > DateTime.Today ? a - 1 : a; }

        // Thai tax deductions from the customer's in-force yearly premiums: life + health up to 100,000 (health up to 25,000); pension up to 15% of income and 200,000.
        object Tax(JsonObject c, decimal income)
        {
            var pens = Arr(Db["products"]).Where(x => S(x, "ProductType") == S(Db["productGroups"], "RTI")).Select(x => S(x, "PlanID")).ToList();
            var pols = Arr(c?["policies"]).Where(p => S(p, "STATUS_CODE") == "IF").ToList();
            long Sum(Func<JsonObject, bool> f) => pols.Where(f).Sum(p => (long)p["PREMIUM"]);
            long pension = Sum(p => pens.Contains(S(p, "PL_CODE"))), health = Math.Min(25000, Sum(p => S(p, "PRODUCT_TYPE") == "HEALTH")),
                life = Math.Min(100000 - health, Sum(p => S(p, "PRODUCT_TYPE") != "HEALTH" && !pens.Contains(S(p, "PL_CODE")))),
                limit = income > 0 ? Math.Min(200000, (long)(income * 12 * 0.15m)) : 200000;
            return new { TAX_DISCOUNT_LIFE = life, TAX_DISCOUNT_HEALTH = health, TAX_DISCOUNT_PENSION = Math.Min(pension, limit), LIMIT_TAX_LIFE_AND_HEALTH = 100000, LIMIT_TAX_DISCOUNT_PENSION = limit };
        }

        void MapHelpers()
        {
            Get(EDDY + "hospitals/list/{range}", r => Page(Db["hospitals"], (string)r.RouteValues["range"]));
            Get(EDDY + "css", r => Db["css"]);
            Get(EDDY + "activities/list/{range}", r => Page(Db["activities"], (string)r.RouteValues["range"]));
            Get(EDDY + "activities/Detail/{id}", r => Arr(Db["activities"]).FirstOrDefault(a => S(a, "ID") == (string)r.RouteValues["id"]) ?? throw new ApiError("ไม่พบกิจกรรม"));
            Get(EDDY + "magazine", r => { var o = Arr(Db["magazines"]).First().DeepClone().AsObject(); o["PDFFileUrl"] = Self(S(o, "PDFFileUrl")); return o; });
            Get(EDDY + "productrecommendation/list/{type}/{range}", r => Page(new JsonArray(Arr(Db["products"]).Where(p => S(p, "ProductType") == (string)r.RouteValues["type"]).Select(p => p.DeepClone()).ToArray()), (string)r.RouteValues["range"]));

            H("getReward", b => Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" },
                ACTIVE_ACTIVITY_Collection = Arr(Db["rewards"]).Where(x => S(x, "ACTIVE_FLG") == "Y"), PASSED_ACTIVITY_Collection = Arr(Db["rewards"]).Where(x => S(x, "ACTIVE_FLG") != "Y") }));
            H("GetFactorCustomerData", b =>
            {
                var c = FindCust(b);
                return c == null ? Hs(new { ProcessResult = new { Successed = false, ErrorMessage = "ไม่พบข้อมูลลูกค้า" } })
                    : Hs(new { currentAge = Age(S(c, "BIRTH_DT")), sex = S(c, "SEX") == "M" ? "ชาย" : "หญิง", ProcessResult = new { Successed = true, ErrorMessage = "" } });
            });
            H("GetAgeRange", b => Hs(new { V_AGE_RANGE_Collection = Db["ageRanges"], ProcessResult = new { Successed = true, ErrorMessage = "" } }));
            H("GetOccupation", b => Hs(new { V_OCCUPATION_Collection = Db["occupations"], ProcessResult = new { Successed = true, ErrorMessage = "" } }));
            H("GetRoomRate", b => Hs(new { ROOM_RATE = Db["roomRates"], ProcessResult = new { Successed = true, ErrorMessage = "" } }));
            H("CalRecommendProduct", b =>
            {
                string group = V(b, "PRODUCT_GROUP");
                int age = int.TryParse(V(b, "AGE"), out var a) ? a : 0;
                decimal income = decimal.TryParse(V(b, "INCOME_PER_MONTH"), out var i) ? i : 0, given = decimal.TryParse(V(b, "PREMIUM"), out var p) ? p : 0;
                if (group != "TAX" && (age < 1 || age > 70)) return Hs(new { ProcessResult = new { Successed = false, ErrorMessage = "อายุผู้เอาประกันต้องอยู่ระหว่าง 1 - 70 ปี" } });
                var type = S(Db["productGroups"], group ?? "");
                var plans = (b?["PLAN_IDs"] as JsonArray)?.Select(x => x.ToString()).ToList();
                var list = Arr(Db["products"]).Where(x => (type == null || S(x, "ProductType") == type) && (plans == null || plans.Count == 0 || plans.Contains(S(x, "PlanID")))).ToList();
                int child = int.TryParse(V(b, "CHILD_AGE"), out var ch) ? ch : 0, occ = int.TryParse(V(b, "OCP_CLASS"), out var oc) ? oc : 1;
                if (group == "EDU" && (child < 0 || child > 17)) return Hs(new { ProcessResult = new { Successed = false, ErrorMessage = "อายุบุตรต้องอยู่ระหว่าง 0 - 17 ปี" } });
                decimal yearly = income > 0 ? Math.Round(income * 12 * 0.1m) : 0, ageLoad = 1 + Math.Max(0, age - 30) * 0.02m;
                var cust = FindCust(b);
                var own = Arr(cust?["policies"]).Where(x => S(x, "STATUS_CODE") == "IF").ToList();
                var recs = list.Select(x =>
                {
                    // The cover asked for (critical illness sum, daily room rate, yearly pension, the plan's accident or education sum) at the plan's rate; else the premium given, or 10% of the yearly income, buys the sum.
                    decimal cover = group switch { "CIS" => decimal.TryParse(V(b, "SUMM"), out var m) ? m : 0, "HEA" => decimal.TryParse(V(b, "ROOM_RATE"), out var r) ? r : 0,
                        "RTI" => (decimal.TryParse(V(b, "PENSION_PER_MONTH"), out var n) ? n : 0) * 12, "ACC" or "EDU" => (decimal?)x["SUMM"] ?? 0, _ => 0 };
                    decimal rate = (decimal)x["RATE"] * (group == "ACC" ? occ * (V(b, "MOTORCYCLE_USED") == "Y" ? 1.5m : 1) : ageLoad) / (group == "EDU" ? Math.Max(1, 18 - child) : 1),
                        prem = cover > 0 ? cover * rate : given > 0 ? given : yearly > 0 ? yearly : 10000, summ = cover > 0 ? cover : Math.Round(prem / rate / 1000) * 1000;
                    return new { PLAN_ID = S(x, "PlanID"), PREMIUM = Math.Round(prem), RECOMMEND_SUMM = summ, OLD_SUMM = own.Where(o => S(o, "PL_CODE") == S(x, "PlanID")).Sum(o => (decimal)o["SUMM"]), SUMM = summ, Sequene = 0 };
                }).ToList();
                return Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" }, V_PRODUCT_RECOMMEND_Collection = recs,
                    MSG_NOTFOUND = recs.Any() ? null : "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", PREMIUM_SAV_RECOMMAND_FIX = yearly, PREMIUM_FAM_RECOMMAND_FIX = yearly,
                    SUMM_FAM_RECOMMAND_FIX = income * 12 * 5, OLD_HEA_ROOM_RATE = own.Sum(o => (long?)o["ROOM_RATE"] ?? 0),
                    OLD_CIS_SUM = group == "CIS" ? own.Where(o => list.Any(x => S(x, "PlanID") == S(o, "PL_CODE"))).Sum(o => (long)o["SUMM"]) : 0, V_TAX_DISCOUNT = Tax(cust, income) });
            });

            Get("/_stub/messages", r => Db["messages"]);
            H("SendMessage", b =>
            {
                string msg = System.Net.WebUtility.UrlDecode(V(b, "MESSAGE")), mail = V(b, "EMAIL");
                if (string.IsNullOrWhiteSpace(msg)) return Hs(Done(false, "กรุณากรอกข้อความ"));
                if (string.IsNullOrWhiteSpace(mail) || !mail.Contains('@')) return Hs(Done(false, "กรุณากรอกอีเมลให้ถูกต้อง"));
                List(Db, "messages").Add(new JsonObject { ["NAME_ID"] = V(b, "NAME_ID"), ["FULLNAME"] = V(b, "FULLNAME"), ["EMAIL"] = mail, ["MB_PHONE"] = V(b, "MB_PHONE"), ["MESSAGE"] = msg, ["DATE"] = DateTime.Now.ToString("s") });
                return Hs(Done());
            });
        }
    }
}
