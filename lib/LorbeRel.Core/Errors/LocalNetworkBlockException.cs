using System;

namespace LorbeRel.Core.Errors
{
    public class LocalNetworkBlockException : Exception
    {
        public LocalNetworkBlockException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
