// Stand-in for the packet-divert driver wrapper: error of a driver call.
using System;

namespace Liberation.PacketDivert.Wrapper
{
    public class NDivertException : Exception
    {
        public NDivertException(string message) : base(message)
        {
        }
    }
}
