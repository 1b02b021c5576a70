/*
 * Holds an integer HospitalId plus Name, Tel and Provice strings, with no behaviour.
 */
namespace CustomerApp.Model
{
    class HospitalModel
    {
        public int HospitalId { get; set; }
        public string Name { get; set; }
        public string Tel { get; set; }
        public string Provice { get; set; }
    }
}
