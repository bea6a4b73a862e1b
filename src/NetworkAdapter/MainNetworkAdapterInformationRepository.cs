/*
 * Caches the main network adapter information for five seconds, under a lock so concurrent callers
 * share one lookup rather than each querying the adapter service.
 */
using System;
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.Models.NetworkAdapter;

namespace LorbeRel.Service.NetworkAdapter
{
    public class MainNetworkAdapterInformationRepository : IMainNetworkAdapterInformationRepository
    {
        private readonly INetworkAdapterInformationService _networkAdapterInformationService;
        private DateTime _lastUpdated;
        private NetworkAdapterInformation _mainAdapterInformationCache;
        private readonly object _lock = new object();

        public MainNetworkAdapterInformationRepository(INetworkAdapterInformationService networkAdapterInformationService)
        {
            _networkAdapterInformationService = networkAdapterInformationService;
            // The timestamp starts at construction, but the null cache still forces a query on the
            // first call.
            _lastUpdated = DateTime.UtcNow;
        }

        public NetworkAdapterInformation GetAndUpdateMainNetworkAdapterInformation()
        {
            lock (_lock)
            {
                // A null result from the service never counts as cached, so it is queried again on
                // the next call. Otherwise, if fetched at t=0s, a call at t=4s reuses it and one
                // at t=6s refreshes it.
                if (_mainAdapterInformationCache == null || _lastUpdated.AddSeconds(5) < DateTime.UtcNow)
                {
                    _mainAdapterInformationCache = _networkAdapterInformationService.GetMainNetworkAdapterInformation();
                    _lastUpdated = DateTime.UtcNow;

                    return _mainAdapterInformationCache;
                }
            
                return _mainAdapterInformationCache;
            }
        }
    }
}
