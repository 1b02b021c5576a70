// Missing members of Notification: the corporate colours it reads and the update model that Note also declares.
using Xamarin.Forms;

namespace CustomerApp.Views.Notification
{
    public partial class Notification
    {
        Color colorLORNEVIACorporateGreen, colorLORNEVIACorporateBlue, colorLORNEVIACorporateDarkBlue;

        class V_NOTIFICATION_UPDATE_MODEL : Helper.Note.V_NOTIFICATION_UPDATE_MODEL { }
    }
}
