// Stand-in for the distribution licence server: it refuses every code.
using System.Net;

namespace Servers
{
    public class LicenceServer : HttpStandIn
    {
        public LicenceServer(int port) : base(port)
        {
        }

        protected override (int, string) Handle(HttpListenerRequest request, string body)
            => (200, "{\"status\":false,\"error\":{\"message\":\"The licence server refuses this code.\"}}");
    }
}
