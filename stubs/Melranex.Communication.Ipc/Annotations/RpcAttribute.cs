// Stand-in for the IPC library's RPC attribute on served classes and methods (the pipe server serves every contract method).
using System;

namespace Melranex.Communication.Ipc.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public bool Implementation { get; set; }
    }
}
