using System;

namespace LorbeRel.Core.Errors
{
    public class KillSwitchException : Exception
    {
        public KillSwitchException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
