// HappyLifeClub models the privilege, coupon, e-magazine and barcode screens read (fields from the screens and the server stand-in's answers).
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace CustomerApp.Model
{
    public class PrivilegeDataModel
    {
        public int PrivilegeID { get; set; }
        public string PrivilegeName { get; set; }
        public string PrivilegeName_Show { get; set; }
        public string PrivilegeImage { get; set; }
        public string PrivilegeMenuName { get; set; }
        public int? MenuId { get; set; }
        public string MenuName { get; set; }
        public string MenuIcon { get; set; }
        public string NameId { get; set; }
        public int Index { get; set; }
        public int? seqNo { get; set; }
        public bool FlagFav { get; set; }
        public bool flag_check { get; set; }
        public bool isHot { get; set; }
        public bool IsNew { get; set; }
        public bool IsFullCode { get; set; }
        public int? CodeId { get; set; }
        public bool IsUserUsed { get; set; }
        public bool IsExpired { get; set; }
        public bool IsNearExpired { get; set; }
        public string RedeemDateTime { get; set; }
        public string CodeExpiredDateTime { get; set; }
    }

    public class PriRedeem
    {
        public int? CodeId { get; set; }
        public int? PrivilegeId { get; set; }
        public string NameId { get; set; }
        public string RedeemCode { get; set; }
        public int? RedeemByCode { get; set; }
        public bool IsRedeem { get; set; }
        public bool IsUserUsed { get; set; }
        public string PrivilegeImage { get; set; }
        public string PrivilegeMobileDes { get; set; }
        public string CodeExpiredDateTime { get; set; }
    }

    public class PriV3Model : BannerModel, INotifyPropertyChanged
    {
        WebViewSource source, sourceCon;
        public event PropertyChangedEventHandler PropertyChanged;
        public WebViewSource webViewSource { get => source; set { source = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(webViewSource))); } }
        public WebViewSource webViewSourceCon { get => sourceCon; set { sourceCon = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(webViewSourceCon))); } }
    }

    public class PrivilegeByCategoryEveryCare
    {
        public int CategoryEveryCareID { get; set; }
        public string CategoryEveryCareName { get; set; }
        public string CategoryEveryCareIcon { get; set; }
        public int SeqNo { get; set; }
        public int Index { get; set; }
        public List<PrivilegeDataModel> PrivilegeList { get; set; }
    }

    public class everyCare
    {
        public int everyCareID { get; set; }
        public string everyCareName { get; set; }
        public string everyCareIcon { get; set; }
        public int seqNo { get; set; }
    }

    public class privilegeByCategory
    {
        public int categoryID { get; set; }
        public string categoryName { get; set; }
        public string categoryIcon { get; set; }
        public int seqNo { get; set; }
    }

    public class PrivilegeModel
    {
        public int PrivilegesId { get; set; }
        public string Title { get; set; }
        public string ImageURL { get; set; }
        public int Type { get; set; }
        public int Type_temp { get; set; }
        public int PrivilegesType { get; set; }
        public int Index { get; set; }
        public int Index_temp_All { get; set; }
        public int Index_temp_Type { get; set; }
        public bool Flag_Favourite { get; set; }
        public bool flag_check { get; set; }
    }

    public class PrivilegeCategoriesModel
    {
        public int ID { get; set; }
        public string Title { get; set; }
    }

    public class Flag_detail { }

    public class EmagazineModel : BannerModel { }

    public class BarcodeModel { }
}

namespace CustomerApp.Model
{
    public enum AnalyticsScreenNameType { happy_life_club, Privilege, BarcodePage }
    public class favoritePrivilegeModel
    {
        public int PrivilegeID { get; set; }
        public int? PrivilegeGroupId { get; set; }
        public int? PrivilegeGroupType { get; set; }
        public int? ProductType { get; set; }
        public int? seqNo { get; set; }
        public string PrivilegeName { get; set; }
        public string PrivilegeImage { get; set; }
        public string LorneviaId { get; set; }
        public bool isHot { get; set; }
        public bool IsNew { get; set; }
        public bool IsFullCode { get; set; }
    }

    public class PrivilegeResponseModel
    {
        public int PRIVILEGE_ID { get; set; }
    }
}
