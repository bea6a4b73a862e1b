/*
 * Sets up the service's IPC server in three steps. It first runs the IPC logging and pipe setup.
 * It then registers the gRPC service types the service exposes, plus a singleton IGrpcCaller.
 * Finally it builds the IPC server from three fixed string arguments.
 */
using Autofac;
using LorbeRel.Infrastructure.gRPC;
using LorbeRel.Service.Actions;
using LorbeRel.Service.Certificates;
using LorbeRel.Service.CurrentProcessDiagnostics;
using LorbeRel.Service.Events;
using LorbeRel.Service.HelpDesk;
using LorbeRel.Service.LibMooseWorker;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.NetworkAdapter;
using LorbeRel.Service.Restart;
using LorbeRel.Service.RemoteConfig;
using LorbeRel.Service.ServiceChannelStatus;
using LorbeRel.Service.ServiceInfo;
using LorbeRel.Service.Session;
using LorbeRel.Service.SelfHealing;
using LorbeRel.Service.SettingsService;
using LorbeRel.Service.SplitTunneling;
using LorbeRel.Service.Testing;
using Melranex.Communication.Ipc.Helpers;
using LorbeRel.Service.ThreatProtection;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class GrpcServicesModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Called before any service is registered or the server is built, so whatever this
            // setup does comes before both.
            RegisterIpcLoggerToInternalLogging.SetupLoggerAndIpcPipes();

            // Each Add call registers one service type through RegisterGrpcServiceType on this
            // builder. A service class left off this chain is not registered by this module.
            builder.GrpcServices()
                .Add<WinServiceActionsGrpc>()
                .Add<WinServiceEventsGrpc>()
                .Add<WinServiceRestartGrpc>()
                .Add<SplitTunnelingGrpc>()
                .Add<ThreatProtectionGrpc>()
                .Add<ThreatProtectionWFPGrpc>()
                .Add<ThreatProtectionWinDivertGrpc>()
                .Add<LibMooseWorkerGrpc>()
                .Add<CertificatesGrpc>()
                .Add<WinServiceSessionGrpc>()
                .Add<SelfHealingGrpc>()
                .Add<NetworkAdapterTypeTypeInformationGrpc>()
                .Add<ServiceVersionInformationGrpc>()
                .Add<ServiceCrashSimulatorGrpc>()
                .Add<ServiceChannelStatusManagerGrpc>()
                .Add<ProcessDiagnosticsRetrieverGrpc>()
                .Add<WinServiceSettingsGrpc>()
                .Add<WinServiceHelpDeskGrpc>()
                .Add<WinServiceRemoteConfigGrpc>();

            builder.Singletons()
                .Add<GrpcCaller, IGrpcCaller>();

            // These two call RegisterGrpcServiceType directly, which is the same call that Add
            // makes, so the effect matches adding them to the chain above.
            builder.RegisterGrpcServiceType<MeshnetGetDebugStatsGrpc>();
            builder.RegisterGrpcServiceType<MeshnetManagerTunnel>();

            // Runs after all of this module's registrations. The second argument is passed as an
            // empty string.
            builder.BuildIpcServer(
                "DraviRel\\LorbeRel\\LorbeRelService",
                "",
                "LorbeRelService");
        }
    }
}
