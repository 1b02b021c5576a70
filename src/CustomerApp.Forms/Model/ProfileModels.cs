// Missing models of the settings and profile screens: account deletion and the LINE id.
namespace CustomerApp.Model
{
    public class AccountDeletionModel
    {
        public string accessToken { get; set; }
    }

    public class TokenTicketResponse
    {
        public string StatusUser { get; set; }
        public string AccessToken { get; set; }
        public string Url { get; set; }
    }

    public class CustomerLineIDModel
    {
        public string NAME_ID { get; set; }
        public string LINE_ID { get; set; }
    }
}
