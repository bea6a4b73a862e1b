/*
 * Reports over RPC the version of the entry assembly, as given by the injected sandbox assemblies
 * cache provider.
 */
using Liberation.Configuration;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.ServiceProxy.ServiceInfo;
using System;
using System.Threading.Tasks;

namespace LorbeRel.Service.ServiceInfo
{
    [Rpc(Implementation = true)]
    public  class ServiceVersionInformationGrpc : IGrpcService<IServiceVersionInformationGrpc>, IServiceVersionInformationGrpc
    {
        private readonly ISandboxAssembliesCacheProvider _sandboxAssembliesCacheProvider;

        public ServiceVersionInformationGrpc(ISandboxAssembliesCacheProvider sandboxAssembliesCacheProvider)
        {
            _sandboxAssembliesCacheProvider = sandboxAssembliesCacheProvider;
        }

        [Rpc]
        public async Task<Version> GetVersion()
        {
            // The provider call runs synchronously before the await, and the already-completed
            // task adds no waiting; a provider exception surfaces through the returned task.
            return await Task.FromResult(_sandboxAssembliesCacheProvider.EntryAssemblyVersionObject());
        }
    }
}
