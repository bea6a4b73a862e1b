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

        // The arguments are appended to the message, so a message without placeholders keeps them.
        public LorbeRelCoreException(string message, params object[] args)
            : base(args == null || args.Length == 0 ? message : $"{message} {string.Join(", ", args)}")
        {
        }
    }
}
