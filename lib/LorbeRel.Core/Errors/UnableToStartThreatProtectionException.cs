using System;

namespace LorbeRel.Core.Errors
{
    public class UnableToStartThreatProtectionException : Exception
    {
        public UnableToStartThreatProtectionException(string message)
            : base(message)
        {
        }
    }
}
