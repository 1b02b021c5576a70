// Stand-in for Plugin.Connectivity: connected unless the phone's answer "connected" is "false".
using CustomerApp.Stubs;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => Phone.Answer("connected", "true") != "false";
    }
}
