// Stand-in for the Plugin.Connectivity plug-in: connected while StandIn.Phone.NetworkOn.
using StandIn;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => Phone.NetworkOn;
    }
}
