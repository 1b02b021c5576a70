/*
 * Customer name with a tier name and an integer tier level.
 */
namespace CustomerApp.Model
{
    public class ResultCustomerTier
    {
        public string CustomerName { get; set; }
        public string TierName { get; set; }
        public int TierLevel { get; set; }
    }
}
