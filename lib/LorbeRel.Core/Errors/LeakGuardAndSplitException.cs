using System;

namespace LorbeRel.Core.Errors
{
    public class LeakGuardAndSplitException : Exception
    {
        public LeakGuardAndSplitException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
