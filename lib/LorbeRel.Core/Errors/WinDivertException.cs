using System;

namespace LorbeRel.Core.Errors
{
    public class WinDivertException : Exception
    {
        public WinDivertException(string message)
            : base(message)
        {
        }
    }
}
