/*
 * Internal request holding only a nameID string, with no JSON attribute.
 */
namespace CustomerApp.Model
{
    class RequestCIModel
    {
        public string nameID { get; set; }
    }
}
