/*
 * Serves VPN connect, disconnect and status requests over gRPC by forwarding them to
 * IVpnConnectionManager. It relays that manager's status and error events back to the app through
 * the first client of the callback pipe. Each status change runs under one async lock in a fixed
 * order: publish OnNetworkStateChanged, apply split tunneling, fix leaks and call back for
 * supported states, then update the TCP killer and temporary leak protection. A shared stopwatch
 * measures how long the connection has been up. The _leakFixInProgress flag marks errors raised
 * during a leak fix. Changes to the allow-incoming-connections setting reapply leak protection
 * while connected.
 */
#nullable enable

using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Communication.Ipc.Discovery;
using Melranex.Logging;
using LorbeRel.Core;
using LorbeRel.Core.Extensions;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Core.Concurrency;
using LorbeRel.Core.Errors;
using LorbeRel.Service.InternetKillSwitch;
using LorbeRel.Service.Security;
using LorbeRel.Service.Settings;
using LorbeRel.Service.SplitTunneling;
using LorbeRel.Service.TcpConnectionsKiller;
using LorbeRel.Service.VpnService.Notifications;
using LorbeRel.Service.Vpn.Configs;
using LorbeRel.ServiceProxy.Exceptions;
using LorbeRel.ServiceProxy.Meshnet;
using LorbeRel.ServiceProxy.Vpn;
using Liberation.Vpn.VPN;

using LorbeRel.Shared;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Service.VpnService
{
    [MapTo(Key.Grpc)]
    public class VpnConnectionManagerProxy : IVpnConnectionManagerGrpc, IGrpcService<IVpnConnectionManagerGrpc>
    {
        private readonly ILog _memoryLogger = LogProvider.GetLogger("MemoryLogger");

        // Async lock to prevent race condition when multiple threads, on LorbeRel app side, try to restore VPN on boot
        private readonly AsyncLock _asyncLock = new AsyncLock();
        
        /// <summary>
        /// Restarted on Connected, read and reset on Disconnected, read and stopped on Failed, and
        /// stopped by Disconnect. Its Elapsed value goes into status queries and error callbacks.
        /// </summary>
        private readonly Stopwatch _establishedConnectionStopwatch;
        private readonly LeakGuard _leakGuard;
        private readonly ProxyContractsMapper _mapper;
        private readonly IVpnConfigProvider _vpnConfigProvider;
        private readonly ISettingsManager _settings;
        private readonly IVpnConnectionManager _vpnConnectionManager;
        private readonly IMeshnetManagerTunnelGrpc _meshnetManagerTunnel;
        private readonly InternetKillSwitchSettingsManager _internetKillSwitchManager;
        private readonly ITemporaryLeakProtectionService _temporaryLeakProtectionService;
        private readonly IEventFacade _eventFacade;
        private readonly ITcpConnectionKillerFacadeManager _tcpConnectionKillerFacadeManager;
        private readonly ISplitTunnelingServiceManager _splitTunnelingServiceManager;
    
        /// <summary>
        /// Created once in the constructor; every app notification in this class goes through its
        /// InvokeFirst.
        /// </summary>
        private readonly PipeCaller<IVpnServiceCallbackGrpc> _vpnServiceCallback;

        /// <summary>
        /// True only while LeakGuard.FixLeaks runs in HandleCallback. CallbackErrorOccurred reads
        /// it outside the lock to mark errors that arrive during that window.
        /// </summary>
        private bool _leakFixInProgress;

        public VpnConnectionManagerProxy(
            IVpnConnectionManager vpnConnectionManager,
            ProxyContractsMapper mapper,
            IVpnConfigProvider vpnConfigProvider,
            LeakGuard leakGuard,
            ISettingsManager settings,
            IPipeDiscovery pipeDiscovery,
            IMeshnetManagerTunnelGrpc meshnetManagerTunnel,
            InternetKillSwitchSettingsManager internetKillSwitchManager,
            ITemporaryLeakProtectionService temporaryLeakProtectionService,
            IEventFacade eventFacade,
            ITcpConnectionKillerFacadeManager tcpConnectionKillerFacadeManager,
            ISplitTunnelingServiceManager splitTunnelingServiceManager)
        {
            _vpnConnectionManager = vpnConnectionManager;
            _mapper = mapper;
            _vpnConfigProvider = vpnConfigProvider;
            _leakGuard = leakGuard;
            _settings = settings;
            // Subscribing in the constructor means status, error and setting events reach this
            // instance as soon as it exists, before any Connect call.
            _vpnConnectionManager.StatusChanged += CallbackStatusChanged;
            _vpnConnectionManager.ErrorOccurred += CallbackErrorOccurred;
            _settings.AllowIncomingConnectionChanged += CallbackAllowIncomingConnectionChanged;
            _establishedConnectionStopwatch = new Stopwatch();
            _meshnetManagerTunnel = meshnetManagerTunnel;
            _internetKillSwitchManager = internetKillSwitchManager;
            _temporaryLeakProtectionService = temporaryLeakProtectionService;
            _eventFacade = eventFacade;
            _tcpConnectionKillerFacadeManager = tcpConnectionKillerFacadeManager;
            _splitTunnelingServiceManager = splitTunnelingServiceManager;

            _vpnServiceCallback = pipeDiscovery.GetCaller<IVpnServiceCallbackGrpc>();
        }

        /// <summary>
        /// The connection must not be null. A LorbeRelCoreException is reported to the app as a
        /// Generic error with state Disconnected and is then rethrown, so the caller also sees it.
        /// </summary>
        public async Task Connect(VpnConnectionProxy connection)
        {
            _memoryLogger.Info("Connect called in VpnConnectionManagerProxy");
            // Runs outside the try, so anything it throws reaches the caller without a
            // VpnErrorOccurred callback.
            Guard.NotNull(connection, nameof(connection));
            try
            {
                // The protocol's description string selects the config builder; GetVpnConfig
                // repeats the same lookup when status changes arrive.
                var vpnConfig = _vpnConfigProvider.Get(connection.VpnProtocol.GetDescription());
                // Meshnet state is fetched first because Build needs it to produce the config file
                // path passed to the manager.
                var configPath = await vpnConfig.Build(connection, await _meshnetManagerTunnel.GetMeshnetState());
                // Tag keeps the original VpnConnectionProxy, so GetVpnConfig can cast it back from
                // the status's connection later.
                await _vpnConnectionManager.Connect(new VpnConnection(configPath, connection.UserName, connection.Password, connection.VpnProtocol.GetDescription())
                {
                    DnsHosts = connection.DnsHosts,
                    Tag = connection,
                    ExitNodeConnection = connection.ExitNode
                });
            }
            catch (LorbeRelCoreException ex)
            {
                // Only LorbeRelCoreException lands here. Other exceptions from config building or
                // connecting reach the caller without a callback.
                _memoryLogger.Error("Failed connect to VPN ", ex);
                var error = new VpnErrorProxy(VpnErrorTypeProxy.Generic, ex.Message);
                
                var errorArgs = new VpnErrorOccurredArgsProxy(error, connection, VpnStateProxy.Disconnected);
                // Awaited, so the rethrow below happens only after the app's callback completes.
                await _vpnServiceCallback.InvokeFirst(client => client.VpnErrorOccurred(errorArgs));
                throw;
            }
        }
        
        public Task Disconnect()
        {
            // Stopping keeps the elapsed time. A later Disconnected status reads it and resets the
            // stopwatch in SetConnectionTimerState.
            _establishedConnectionStopwatch.Stop();

            return _vpnConnectionManager.Disconnect();
        }

        public Task<VpnConnectionStatusProxy> GetCurrentConnection()
        {
            // The duration is the stopwatch's current value, which is zero before the first
            // Connected status because only Restart starts it.
            return Task.FromResult(_mapper.Map(_vpnConnectionManager.VpnStatus,_establishedConnectionStopwatch.Elapsed));
        }

        private async void CallbackStatusChanged(object sender, VpnStatusChangedEventArgs e)
        {
            // Holding the lock across every step makes one status finish all its steps before the
            // next status handler continues.
            using (await _asyncLock.LockAsync())
            {
                // publish before anything so it's the first call, because during IP setting on windows
                // communication channel is broken for a while and lot of errors are shown
                await _eventFacade.Publish(new OnNetworkStateChanged(e.Status.State));
                
                // Runs for every state, including the ones HandleCallback ignores.
                ApplySplitTunneling(e.Status);
                
                // once connected or disconnected notify App
                await HandleCallback(e);
                
                // state agnostic function call to stop and start tcp killer properly. StatusChanged, not TaskCompleted event of "join"
                _tcpConnectionKillerFacadeManager.HandleTcpKiller(e.Status.State);
                
                // temporary leak protection service should react only to VPN state changed
                _temporaryLeakProtectionService.TemporaryLeakProtectionVpnStateHandler(e.Status.State);
            }
        }

        private async Task HandleCallback(VpnStatusChangedEventArgs e)
        {
            // Example: Connected, Failed, NetTesting and Disconnected pass. Any other state skips
            // the leak fix and the app callback, though split tunneling, the TCP killer and
            // temporary leak protection still see it.
            if (!IsStateSupported(e.Status.State))
            {
                return;
            }

            // The flag is reset even if FixLeaks throws, so later errors do not report a leak fix.
            _leakFixInProgress = true;
            try
            {
                // The config comes from the connection's Tag, so the connection must have been
                // created by Connect.
                await _leakGuard.FixLeaks(e.Status, GetVpnConfig(e.Status.Connection), true);
            }
            finally
            {
                _leakFixInProgress = false;
            }

            _memoryLogger.Info("Calling back VpnStatusChanged");
            await _vpnServiceCallback
                .InvokeFirst(async client =>
                {
                    // SetConnectionTimerState also moves the stopwatch. The duration sent is read
                    // before a Disconnected or Failed state resets or stops it.
                    var timer = SetConnectionTimerState(e.Status.State);
                    var eventArgs = _mapper.Map(e, timer);
                    await client.OnVpnStateChanged(eventArgs);
                });
        }

        private void ApplySplitTunneling(VpnStatus status)
        {
            _splitTunnelingServiceManager.SplitTunnelingHandleVpnStatus(status);
        }
        
        /// <summary>
        /// Runs without the async lock, so it can fire while a status change is still being
        /// handled. The elapsed time is the stopwatch's current value.
        /// </summary>
        private void CallbackErrorOccurred(object sender, VpnErrorOccurredEventArgs e)
        {
            var vpnErrorOccurredArgsProxy = _mapper.Map(e, _establishedConnectionStopwatch.Elapsed);
            // True when the error arrives while FixLeaks is running for a status change.
            vpnErrorOccurredArgsProxy.LeakFixInProgress = _leakFixInProgress;
            
            // copy native messages
            vpnErrorOccurredArgsProxy.Log = e.ManagerError.Log;
            vpnErrorOccurredArgsProxy.InnerError = e.ManagerError.InnerError;
        
            _memoryLogger.Info("Calling back VpnErrorOccurred");
            
            // do not await callback, because it'll block UI in ServiceSide
            Task.Run(async () => await _vpnServiceCallback.InvokeFirst(client => client.VpnErrorOccurred(vpnErrorOccurredArgsProxy)));
        }

        private IVpnConfig GetVpnConfig(VpnConnection connection)
        {
            // Casts Tag back to the VpnConnectionProxy stored in Connect. A Tag of another type
            // throws InvalidCastException here, and a null Tag throws on the next line.
            var vpnConnection = (VpnConnectionProxy)connection.Tag;
            return _vpnConfigProvider.Get(vpnConnection.VpnProtocol.GetDescription());
        }

        /// <summary>
        /// Example: Connected restarts the stopwatch and returns zero. Disconnected after 10
        /// minutes returns 10 minutes and resets it to zero. Failed returns the elapsed time and
        /// stops without resetting. NetTesting and any other state return zero and leave the
        /// stopwatch as it was.
        /// </summary>
        private TimeSpan SetConnectionTimerState(VpnState state)
        {
            var timer = TimeSpan.Zero;
            switch (state)
            {
                case VpnState.Disconnected:
                    timer = _establishedConnectionStopwatch.Elapsed;
                    _establishedConnectionStopwatch.Reset();
                    break;
                case VpnState.Connected:
                    _establishedConnectionStopwatch.Restart();
                    break;
                case VpnState.Failed:
                {
                    timer = _establishedConnectionStopwatch.Elapsed;
                    _establishedConnectionStopwatch.Stop();
                    break;
                }
            }
        
            return timer;
        }
        
        /// <summary>
        /// The four states for which HandleCallback fixes leaks and notifies the app.
        /// </summary>
        public static bool IsStateSupported(VpnState state)
        {
            return state == VpnState.Connected || state == VpnState.Failed || 
                   state == VpnState.NetTesting || state == VpnState.Disconnected;
        }

        /// <summary>
        /// Acts only while connected. Leak protection is reapplied by passing its task to
        /// SafeIgnore instead of awaiting it, and the kill switch is set again only when its
        /// settings report it enabled.
        /// </summary>
        private void CallbackAllowIncomingConnectionChanged(object sender, EventArgs e)
        {
            if (_vpnConnectionManager.VpnStatus.State == VpnState.Connected)
            {
                _leakGuard.ReapplyLeakProtection().SafeIgnore();
                if (_settings.GetInternetKillSwitchSettings().IsEnabled)
                {
                    _internetKillSwitchManager.SetInternetKillSwitch(_settings.GetInternetKillSwitchSettings());
                }
            }
        }
    }
}
