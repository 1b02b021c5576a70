/*
 * Plain property bag for one entry's ID, name, number and PhoneCall string, carrying a GroupID as
 * MainEmergencyCallModel does.
 */
namespace CustomerApp.Model
{
    public class SubEmergencyCallModel
    {
        public int EmergencyCallID { get; set; }
        public int GroupID { get; set; }
        public string EmergencyCallName { get; set; }
        public string EmergencyCallNumber { get; set; }
        public string PhoneCall { get; set; }
    }
}
