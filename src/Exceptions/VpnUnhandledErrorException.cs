/*
 * Plain exception type that carries only a message to the base Exception.
 */
using System;

namespace LorbeRel.Service.Exceptions
{
    public class VpnUnhandledErrorException: Exception
    {
        public VpnUnhandledErrorException(string message)
            : base(message)
        {
        }
    }
}
