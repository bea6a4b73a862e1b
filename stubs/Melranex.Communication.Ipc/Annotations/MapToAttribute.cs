// Stand-in for the IPC library's transport mapping attribute (only Key.Grpc exists; the pipe server ignores it).
using System;

namespace Melranex.Communication.Ipc.Annotations
{
    public enum Key
    {
        Grpc
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MapToAttribute : Attribute
    {
        public MapToAttribute(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }
}
