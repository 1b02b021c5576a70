// Missing own models: a picture of the home/e-magazine carousels and the carousel's page list.
using System.Collections.Generic;

namespace CustomerApp.Model
{
    public class HomeViewModel
    {
        public string ImageUrl { get; set; }
        public Xamarin.Forms.ImageSource ImageSource { get; set; }
        public int? PrivilegeID { get; set; }
        public int? ActivityID { get; set; }
        public string Url { get; set; }
    }

    public class BannerModel
    {
        public List<HomeViewModel> Pages { get; set; }

        public HomeViewModel CurrentPage { get; set; }
    }
}
