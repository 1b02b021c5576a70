/*
 * Pairs an integer ID and a Xamarin.Forms ImageSource with three display strings: header, time and
 * location.
 */
using Xamarin.Forms;

namespace CustomerApp.Model
{
    class HappyEventModel
    {
        public int ID { get; set; }
        public ImageSource Image {get;set;}
        public string LabelHeader { get; set; }
        public string LabelTime { get; set; }
        public string LabelLocation { get; set; }

    }
}
