// Stand-in for the IPC library's service attribute: marks a class served on the pipe, optionally naming its contract.
using System;

namespace Melranex.Communication.Ipc.Annotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GrpcServiceAttribute : Attribute
    {
        public GrpcServiceAttribute()
        {
        }

        public GrpcServiceAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        public GrpcServiceAttribute(string serviceName, Type contractType)
        {
            ServiceName = serviceName;
            ContractType = contractType;
        }

        public string ServiceName { get; }

        public Type ContractType { get; }
    }
}
