using System;

namespace LorbeRel.Core.Errors
{
    public class LorbeRelCoreException : Exception
    {
        public LorbeRelCoreException(string message)
            : base(message)
        {
        }

        public LorbeRelCoreException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public LorbeRelCoreException(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
    }
}
