// Stand-in for the insurer's HappyLifeClub services: member card, privileges, favourites, coupons and their redemption.
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace CustomerApp.Server
{
    public partial class Server
    {
        JsonObject Priv(string id) => Arr(Db["privileges"]).FirstOrDefault(p => S(p, "ID") == id) ?? throw new ApiError("ไม่พบสิทธิพิเศษ");
        static bool Expired(JsonObject c) => DateTime.Parse(S(c, "CodeExpiredDate")) < DateTime.Today;
        object PrivItem(JsonObject p, int i = 0) => new
        {
            PrivilegeId = (int)p["ID"], PrivilegeName = S(p, "Title"), PrivilegeImage = S(p, "Photo"), PrivilegeImages = new[] { new { PrivilegeImage = S(p, "Photo") } }, CategoryId = (int)p["Type"], PrivilegeGroupId = (int)p["Type"],
            PrivilegeGroupType = (int)p["Type"], ProductType = (int)p["Type"], SeqNo = i + 1, IsHot = (int)p["Stock"] < 10, IsNew = i == 0, IsFullCode = (int)p["Stock"] <= 0, IsUnlimited = false,
            RemainingFullCode = (int)p["Stock"], PercentRemainingCode = Math.Min(100, (int)p["Stock"]), PercentColorCode = (int)p["Stock"] < 10 ? "#E53935" : "#43A047", LorneviaId = S(p, "ID"),
            PrivilegeDetail = S(p, "Detail"), PrivilegeCondition = $"ใช้ได้ถึง {ThaiDate(S(p, "ExpiredDate"))} สำหรับสมาชิกระดับ {p["MinTier"]} ขึ้นไป", PrivilegeMobileDes = S(p, "Title"), PrivilegeUrl = S(p, "ShareURL"),
            TypeRedeem = 1, UserMaxQuota = (int)p["Limit"]
        };
        // A privilege as the signed-in customer sees it: with the redemptions left of the limit.
        JsonObject Mine(JsonObject p, JsonObject c)
        {
            var o = JsonSerializer.SerializeToNode(PrivItem(p), Opt).AsObject();
            var used = Arr(c["coupons"]).Count(x => S(x, "PrivilegeId") == S(p, "ID"));
            o["UserUsedQuota"] = used;
            o["UserRemainingQuota"] = (int)p["Limit"] - used;
            o["IsRedeem"] = used > 0;
            o["RedeemByCode"] = 1;
            return o;
        }
        object Coupon(JsonObject c, JsonObject x)
        {
            var o = Mine(Priv(S(x, "PrivilegeId")), c);
            foreach (var f in JsonSerializer.SerializeToNode(new { CodeId = (int)x["CodeId"], RedeemCode = S(x, "Code"),
                RedeemByCode = 1, IsRedeem = true, IsUserUsed = (bool)x["Used"], IsExpired = Expired(x), IsNearExpired = !Expired(x) && DateTime.Parse(S(x, "CodeExpiredDate")) < DateTime.Today.AddDays(7),
                RedeemDateTime = ThaiDate(S(x, "RedeemDate")), RedeemDateStringDisplay = ThaiDate(S(x, "RedeemDate")), CodeExpiredDateTime = ThaiDate(S(x, "CodeExpiredDate")), CodeExpiredDateStringDisplay = ThaiDate(S(x, "CodeExpiredDate")),
                NameId = S(c, "NAME_ID") }, Opt).AsObject().ToList()) o[f.Key] = f.Value?.DeepClone();
            return o;
        }
        static IResult PR(object data, string err = null, string code = null) => J(new { IsSuccess = err == null, Successed = err == null, ErrorMessage = err, ErrorCode = code, Data = data });
        void P(string name, Func<JsonNode, IResult> f) => Post(PRIV + name, f, m => PR(null, m, "99"));
        IResult Fav(JsonNode b, bool add, bool v2)
        {
            var c = Cust(b);
            var id = V(b, v2 ? "PRIVILEGE_ID" : "IS_PRIVILEGE_ID") ?? V(b, "i_PrivilegeID") ?? V(b, "PromotionId");
            Priv(id);
            var favs = List(c, "favourites");
            var old = favs.FirstOrDefault(x => x.ToString() == id);
            if (add && old == null) favs.Add(int.Parse(id));
            if (!add && old != null) favs.Remove(old);
            return v2 ? Hs(Done()) : HsOk(true);
        }

        JsonObject Redeem(JsonObject c, JsonObject p, out string err, bool check = false)
        {
            err = (int)c["TIER_LEVEL"] < (int)p["MinTier"] ? $"สิทธิพิเศษนี้สำหรับสมาชิกระดับ {p["MinTier"]} ขึ้นไป" : (int)p["Stock"] <= 0 ? "สิทธิพิเศษนี้ถูกแลกครบจำนวนแล้ว"
                : Arr(c["coupons"]).Count(x => S(x, "PrivilegeId") == S(p, "ID")) >= (int)p["Limit"] ? "ท่านใช้สิทธิ์ครบตามจำนวนที่กำหนดแล้ว" : null;
            if (err != null || check) return null;
            p["Stock"] = (int)p["Stock"] - 1;
            var x = new JsonObject { ["CodeId"] = int.Parse(NewId()), ["PrivilegeId"] = (int)p["ID"], ["Code"] = NewId() + NewId(), ["Title"] = S(p, "Title"), ["RedeemDate"] = DateTime.Today.ToString("yyyy-MM-dd"),
                ["CodeExpiredDate"] = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd"), ["Used"] = false };
            List(c, "coupons").Add(x);
            return x;
        }

        void MapClub()
        {
            Get(EDDY + "privilegecategories/list", r => Db["privilegeCategories"]);
            Get(EDDY + "privileges2/list/{range}", r => Page(Db["privileges"], (string)r.RouteValues["range"]));
            Get(EDDY + "privileges2/list/{type}/{range}", r => Page(new JsonArray(Arr(Db["privileges"]).Where(p => S(p, "Type") == (string)r.RouteValues["type"]).Select(p => p.DeepClone()).ToArray()), (string)r.RouteValues["range"]));
            Get(EDDY + "privileges2/Detail/{id}", r => Priv((string)r.RouteValues["id"]));

            H("GetBarcodeDetail", b =>
            {
                var c = Cust(b);
                return Hs(new { MEMBER_NO = S(c, "MEMBER_NO"), BARCODE = S(c, "MEMBER_NO"), CUSTOMER_NAME = FullName(c), PRESTIGE_FLAG = S(c, "PRESTIGE_FLAG"), TIER_LEVEL = (int)c["TIER_LEVEL"],
                    TIER_NAME = S(c, "TIER_NAME"), CAN_REGISTER_HAPPY_LIFE_FLG = string.IsNullOrEmpty(S(c, "MEMBER_NO")) && Arr(c["policies"]).Any() ? "Y" : "N" });
            });
            H("AddFavouritePrivilege", b => Fav(b, true, false));
            H("RemoveFavouritePrivilege", b => Fav(b, false, false));
            H("AddFavouritePrivilegeV2", b => Fav(b, true, true));
            H("RemoveFavouritePrivilegeV2", b => Fav(b, false, true));
            H("GetDataFavouritePrivilegeByNameId", b => HsOk(List(Cust(b), "favourites").Select(f => Priv(f.ToString())).Select(p => new { PRIVILEGE_ID = (int)p["ID"] })));
            H("GetDataFavouritePrivilegeByNameIdV2", b => Hs(new { ProcessResult = new { Successed = true, ErrorMessage = "" },
                DATA_FAVOURITE_PRIVILEGE_ARRAY = List(Cust(b), "favourites").Select(f => Priv(f.ToString())).Select(p => new { PRIVILEGE_ID = (int)p["ID"], CATEGORY_ID = (int)p["Type"], MEMBER_NO = "" }) }));

            P("mainmenu", b =>
            {
                var c = FindCust(b);
                return PR(new { PrivilegeByCategory = Arr(Db["privilegeCategories"]).Select((x, i) => new { CategoryId = (int)x["ID"], CategoryName = S(x, "Title"), CategoryIcon = S(x, "Icon"), SeqNo = i + 1 }),
                    EveryCare = Arr(Db["privilegeCategories"]).Where(x => S(x, "ID") == "2").Select((x, i) => new { EveryCareId = (int)x["ID"], EveryCareName = S(x, "Title"), EveryCareIcon = S(x, "Icon"), SeqNo = i + 1 }),
                    PrivilegeByProduct = Arr(Db["privileges"]).Where(p => c == null || (int)p["MinTier"] <= (int)c["TIER_LEVEL"]).Select(PrivItem) });
            });
            P("privilegebycategory", b => PR(new { NameId = S(Cust(b), "NAME_ID"), PrivilegeByCategory = Arr(Db["privilegeCategories"]).Select((x, i) => new { CategoryId = (int)x["ID"], CategoryName = S(x, "Title"),
                CategoryIcon = S(x, "Icon"), SeqNo = i + 1, PrivilegeList = Arr(Db["privileges"]).Where(p => S(p, "Type") == S(x, "ID")).Select(PrivItem) }) }));
            P("everycare", b => PR(new { NameId = S(Cust(b), "NAME_ID"), EveryCare = Arr(Db["privilegeCategories"]).Where(x => S(x, "ID") == "2").Select((x, i) => new { EveryCareId = (int)x["ID"],
                EveryCareName = S(x, "Title"), EveryCareIcon = S(x, "Icon"), SeqNo = i + 1, PrivilegeList = Arr(Db["privileges"]).Where(p => S(p, "Type") == S(x, "ID")).Select(PrivItem) }) }));
            P("mycoupon", b =>
            {
                var c = Cust(b);
                var size = int.TryParse(V(b, "Take") ?? V(b, "PageSize"), out var t) ? t : 100;
                var page = int.TryParse(V(b, "PageNumber"), out var n) ? n : 1;
                var all = Arr(c["coupons"]).Where(x => V(b, "CodeStatusId") != "1" || (!(bool)x["Used"] && !Expired(x))).Select(x => Coupon(c, x)).ToList();
                return PR(new { Data = new { MyCoupon = all.Skip((page - 1) * size).Take(size), Total = all.Count, TotalPage = (all.Count + size - 1) / size } });
            });
            P("favoritePrivilege", b => PR(new { Privileges = (b?["privilegeId"] as JsonArray ?? new JsonArray()).Select(x => Priv(x.ToString())).Select(PrivItem) }));
            P("product", b =>
            {
                var c = Cust(b);
                var p = Priv(V(b, "PrivilegeId"));
                return (int)c["TIER_LEVEL"] < (int)p["MinTier"] ? PR(null, $"สิทธิพิเศษนี้สำหรับสมาชิกระดับ {p["MinTier"]} ขึ้นไป", "01") : PR(new { PrivilegeByProduct = Mine(p, c) });
            });
            P("coupondetail", b =>
            {
                var c = Cust(b);
                var x = Arr(c["coupons"]).FirstOrDefault(y => S(y, "CodeId") == V(b, "CodeId"));
                if (x == null) return PR(null, "ไม่พบคูปอง", "01");
                return Expired(x) ? PR(null, "คูปองหมดอายุแล้ว", "02") : PR(new { CouponDetail = Coupon(c, x) });
            });
            P("redeem", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "userMembershipID") ?? V(b, "NameId") });
                var x = Redeem(c, Priv(V(b, "privilegeId")), out var err);
                return x == null ? PR(null, err) : PR(Coupon(c, x));
            });
            Post(EDDY + "privileges2/check", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "member_id") });
                var p = Priv(V(b, "privilege_id"));
                var card = S(p, "PromotionType") == "1";
                Redeem(c, p, out var err, true);
                var ok = card ? (int)c["TIER_LEVEL"] >= (int)p["MinTier"] : err == null;
                return J(new { result = ok, type = card ? 1 : 2, message = ok ? "" : err });
            }, m => J(new { result = false, type = 0, message = m }));
            Post(EDDY + "privileges2/confirm", b =>
            {
                var c = Cust(new JsonObject { ["t"] = V(b, "member_id") });
                var x = Redeem(c, Priv(V(b, "privilege_id")), out var err);
                return J(new { result = x != null, code = S(x, "Code") ?? "", message = err ?? "" });
            }, m => J(new { result = false, code = "", message = m }));
            P("usedcoupon", b =>
            {
                var x = Customers.SelectMany(c => Arr(c["coupons"])).FirstOrDefault(y => S(y, "CodeId") == V(b, "codeId"));
                if (x == null || (bool)x["Used"] || Expired(x)) return PR(null, x == null ? "ไม่พบคูปอง" : "คูปองนี้ถูกใช้แล้วหรือหมดอายุ");
                x["Used"] = true;
                return PR(true);
            });
        }
    }
}
