// Stand-in for the IPv6/LWF driver's device-control failure (callers fall back to the other IPv6 toggle).
using System;

namespace Melranex.Marshall.IOCTL
{
    public class IOCTLException : Exception
    {
        public IOCTLException(string message)
            : base(message)
        {
        }
    }
}
