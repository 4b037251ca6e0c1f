// Stand-in for Mirror's NetworkTime: in-process the host's local client has no round trip.
namespace Mirror
{
    public static class NetworkTime
    {
        public static double rtt => 0;
    }
}
