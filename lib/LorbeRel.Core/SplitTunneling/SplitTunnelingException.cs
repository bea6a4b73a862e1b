/*
 * Defines the exception for split tunneling failures, taking either a message alone or a message
 * together with the exception that caused it.
 */
using System;

namespace LorbeRel.Core.SplitTunneling
{
    public class SplitTunnelingException : Exception
    {
        public SplitTunnelingException(string message)
            : base(message)
        {
        }

        public SplitTunnelingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
