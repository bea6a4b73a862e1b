using System;

namespace LorbeRel.Core.Errors
{
    public class LeakGuardException : Exception
    {
        public LeakGuardException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public LeakGuardException(string message, Exception inner, string methodName, string serviceStatus)
            : base($"{message} (method: {methodName}, driver service status: {serviceStatus})", inner)
        {
        }
    }
}
