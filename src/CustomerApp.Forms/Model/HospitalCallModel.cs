/*
 * Groups three settable strings, Title, Address and Tel, with no logic.
 */
namespace CustomerApp.Model
{
    class HospitalCallModel
    {
        public string Title { get; set; }
        public string Address { get; set; }
        public string Tel { get; set; }
    }
}
