using System;

namespace LorbeRel.Core.Errors
{
    public class UnableToStopThreatProtectionException : Exception
    {
        public UnableToStopThreatProtectionException(string message)
            : base(message)
        {
        }
    }
}
