/*
 * System URL with a header name and a header token, with no JSON attributes.
 */
namespace CustomerApp.Model
{
    public class ResultLinkSystem
    {
        public string UrlSystem { get; set; }
        public string HeaderName { get; set; }
        public string HeaderToken { get; set; }
    }
}
