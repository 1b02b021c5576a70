/*
 * Holds a member's full name and memID as two plain strings.
 */
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    class HappyLifeModel
    {
        public string fullName { get; set; }
        public string memID { get; set; }
    }
}
