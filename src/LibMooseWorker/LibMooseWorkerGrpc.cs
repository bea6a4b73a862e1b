/*
 * Exposes the analytics worker over gRPC. Starting it fetches the analytics URL from remote config
 * and passes it, with the local database path and the send flag, to the worker starter. It then
 * initializes the analytics client. Both methods reduce the worker's result to a bool for the
 * caller.
 */
using LibMoose.Worker;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.Interfaces.Settings.Analytics;
using LorbeRel.Service.Analytics;
using LorbeRel.Service.Settings;
using LorbeRel.ServiceProxy.LibMoose;
using System.Threading.Tasks;

namespace LorbeRel.Service.LibMooseWorker
{
    public sealed class LibMooseWorkerGrpc : ILibMooseGrpc, IGrpcService<ILibMooseGrpc>
    {
        private readonly IWorkerStarter _service;
        private readonly IAnalyticsServiceSettingsProvider _analyticsServiceSettingsProvider;
        private readonly IRemoteConfigSettings _remoteSettings;
        private readonly AnalyticsClient _analyticsClient;

        public LibMooseWorkerGrpc(
            IWorkerStarter service,
            IRemoteConfigSettings remoteConfigSettings,
            IAnalyticsServiceSettingsProvider analyticsServiceSettingsProvider,
            AnalyticsClient analyticsClient)
        {
            _service = service;
            _remoteSettings = remoteConfigSettings;
            _analyticsServiceSettingsProvider = analyticsServiceSettingsProvider;
            _analyticsClient = analyticsClient;
        }

        public async Task<bool> StartLibMooseWorker(bool sendEvents)
        {
            var applyticsUrl = await _remoteSettings.GetApplyticsUrl();

            var result = _service.StartWorker(
                _analyticsServiceSettingsProvider.AnalyticsServiceDatabasePath,
                applyticsUrl,
                sendEvents,
                500u,
                10000u);

            // The client is initialized whatever StartWorker returned, including a failure result.
            _analyticsClient.InitializeClient();
            // AlreadyStarted counts as success, so calling this again after a successful start
            // still returns true.
            return await Task.FromResult(result is (WorkerResult.Success or WorkerResult.AlreadyStarted));
        }

        public async Task<bool> ToggleEventSend(bool doSentEvents)
        {
            // Only Success maps to true; every other WorkerResult yields false.
            return await Task.FromResult(_service.SetSendEvents(doSentEvents) == WorkerResult.Success);
        }
    }
}
