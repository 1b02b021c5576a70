/*
 * Plain property bag holding a group ID and name with an integer count.
 */
namespace CustomerApp.Model
{
    public class MainEmergencyCallModel
    {
        public int GroupID { get; set; }
        public string GroupName { get; set; }
        public int CountDetail { get; set; }
    }
}
