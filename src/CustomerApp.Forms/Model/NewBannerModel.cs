/*
 * Holds a banner's title, photo, type and URL strings plus nullable integer IDs that stay null
 * until set.
 */
using System;
namespace CustomerApp.Model
{
    public class NewBannerModel
    {
        public int? ID { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public string Type { get; set; }
        public string URL { get; set; }
        public int? PrivilegeID { get; set; }
        public int? ActivityID { get; set; }
    }
}
