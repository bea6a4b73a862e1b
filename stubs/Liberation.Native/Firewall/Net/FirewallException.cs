// Stand-in for the native firewall wrapper: error of a firewall call.
using System;

namespace Liberation.Native.Firewall.Net
{
    public class FirewallException : Exception
    {
        public FirewallException(string message) : base(message)
        {
        }
    }
}
