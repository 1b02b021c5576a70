/*
 * Reports whether a gift selection succeeded, with an optional message.
 */
namespace CustomerApp.Models.Gift
{
    public class GiftSelectionResult
    {
        public bool Result { get; set; }
        public string? Message { get; set; }
    }
}
