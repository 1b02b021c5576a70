using Newtonsoft.Json;
using CustomerApp.AppConstants;

namespace CustomerApp.Model
{
    class HappyLifeModel
    {
        public string fullName { get; set; }
        public string memID { get; set; }
    }
}
