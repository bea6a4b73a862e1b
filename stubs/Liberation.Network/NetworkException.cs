// Stand-in for the network library: error of a network interface call.
using System;

namespace Liberation.Network
{
    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message)
        {
        }
    }
}
