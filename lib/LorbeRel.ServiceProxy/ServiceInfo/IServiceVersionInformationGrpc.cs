/*
 * IPC contract returning the running service's version as a System.Version.
 */
using System;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.ServiceInfo
{
    public interface IServiceVersionInformationGrpc : IGrpcServiceBuilder
    {
        Task<Version> GetVersion();
    }
}
