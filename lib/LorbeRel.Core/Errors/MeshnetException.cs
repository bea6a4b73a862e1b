using System;

namespace LorbeRel.Core.Errors
{
    public class MeshnetException : Exception
    {
        public MeshnetException(MeshnetExceptionType type, string message, Exception innerException)
            : base(message, innerException)
        {
            Data["MeshnetExceptionType"] = type.ToString();
        }

        public void Add(string key, object value)
        {
            Data[key] = value;
        }
    }
}
