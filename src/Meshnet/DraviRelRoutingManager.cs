/*
 * Routes Meshnet peers' traffic through this machine using the NAT builder. StartNat clears
 * conflicting Windows routing, starts NAT, limits it to known clients and binds it to the Telio
 * adapter. It also relays client connect and disconnect callbacks to the public actions. The
 * current NAT configuration is shared state: AddClients and network-state changes act on it only
 * once StartNat has produced one, and StopNat stops it. Log output from the NAT library is
 * forwarded to the service logger with its level mapped.
 */
using Liberation.Vpn.Telio.Management.Interfaces;
using MediatR;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Messaging;
using LorbeRel.Nat.Entities;
using LorbeRel.Nat.Interfaces;
using LorbeRel.Nat.Mapping;
using LorbeRel.Service.VpnService.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using INatConfiguration = LorbeRel.Nat.Interfaces.INatConfiguration;
using MelranexLogLevel = LorbeRel.Nat.Mapping.MelranexLogLevel;

namespace LorbeRel.Service.Meshnet
{
    public class DraviRelRoutingManager : IDraviRelRoutingManager, IEventHandler<OnNetworkStateChanged>
    {
        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        private readonly INatBuilder _natBuilder;
        private readonly ITelioBase _telioBase;
        private readonly IDraviRelRoutingPrerequisiteManager _routingPrerequisiteManager;

        /// <summary>
        /// Set by StartNat and cleared by StopNat even when stopping throws; a second StartNat
        /// first stops the running NAT.
        /// </summary>
        private bool _isNatStarted;

        public Action<IPAddress> ClientConnected { get; set; }

        public Action<IPAddress> ClientDisconnected { get; set; }

        public INatConfiguration NatConfiguration { get; set; }

        public DraviRelRoutingManager(
            INatBuilder natBuilder,
            ITelioBase telioBase,
            IDraviRelRoutingPrerequisiteManager routingPrerequisiteManager)
        {
            _natBuilder = natBuilder;
            _telioBase = telioBase;
            _routingPrerequisiteManager = routingPrerequisiteManager;

            _natBuilder.Options.LogLevel = MelranexLogLevel.Info;

            _natBuilder.Options.OnLogAction = (level, text) =>
            {
                // None-level messages are dropped; every other level goes through MapLog.
                if (level == MelranexLogLevel.None)
                {
                    return;
                }

                _logger.Log(MapLog(level), text);
            };
        }

        public async Task StartNat()
        {
            if (_isNatStarted)
            {
                StopNat();
            }

            // Stops the Windows RemoteAccess service and sets IpEnableRouter to 0 before starting.
            // A failure there is logged and reported, and the start continues.
            _routingPrerequisiteManager.ExecutePrerequisiteCleanup();

            // The previous configuration, null on the first start, is passed in and replaced by
            // the one Start returns.
            NatConfiguration = _natBuilder.Start(NatConfiguration);
            _isNatStarted = true;

            // Necessary behavior for Meshnet:
            // Once a client is connected to Routing, starting its own routing should not affect any client.
            _natBuilder.Options.ShouldAcceptAllClients = false;

            //      Once a client is connected, if they tried to access over the VPN,
            //      the packet should go straight to VPN without being logged in the accessible clients list.
            _natBuilder.Options.DoLogPacket = (iface, packet) => false;
            // The Telio device index is passed as a string as the adapter to route through.
            _natBuilder.EnableAdapterRouting((await _telioBase.GetDeviceIndex()).ToString());

            // These callbacks read ClientConnected and ClientDisconnected when an event fires, so
            // actions set later still apply and a null action just skips the event.
            _natBuilder.Options.OnClientConnected = ipClient =>
            ClientConnected?.Invoke(ipClient);

            _natBuilder.Options.OnClientDisconnected = ipClient =>
            ClientDisconnected?.Invoke(ipClient);

            _logger.Info("Started routing");
        }

        public void AddClients(IPAddress[] clientsIPAddresses, IPAddress[] localNetworkAccessList)
        {
            if (NatConfiguration == null)
            {
                return;
            }

            // The client list is replaced with the given addresses, not merged with the previous
            // list.
            NatConfiguration.Clients = clientsIPAddresses;
            SetClientRights(clientsIPAddresses, localNetworkAccessList, NatConfiguration);
        }

        private void SetClientRights(IPAddress[] clientsIPAddresses, IPAddress[] localNetworkAccessList, INatConfiguration natConfiguration)
        {
            var route = natConfiguration.Routing;
            // Access-list addresses that are not clients are ignored. For example, clients A and B
            // with access list B and C give A no local network access and give B access.
            var localNetworkAccessSet = new HashSet<IPAddress>(localNetworkAccessList);

            foreach (var clientIPAddress in clientsIPAddresses)
            {
                var hasAccess = localNetworkAccessSet.Contains(clientIPAddress);

                // Each address is converted with ToIp4 before its rights are set.
                route.SetClientsRights(clientIPAddress.ToIp4(),
                    new ClientRights { LocalNetworkAccess = hasAccess });
            }
        }

        public void StopNat()
        {
            try
            {
                // With no configuration yet, this does nothing but still logs and clears the
                // started flag.
                NatConfiguration?.Stop();
                _logger.Info("Stopped routing");
            }
            catch (ArgumentException e)
            {
                // An ArgumentException from Stop is logged as NAT not being configured; any other
                // exception propagates after the finally block runs.
                _logger.Warn("Nat is not configured", e);
                return;
            }
            finally
            {
                _isNatStarted = false;
            }
        }

        public async Task Handle(OnNetworkStateChanged notification, System.Threading.CancellationToken cancellationToken)
        {
            // Passes the notification's VPN state to the NAT as its target-device choice; this
            // does nothing until StartNat has created a configuration.
            NatConfiguration?.SetTargetDevice(notification.IsVpnOn);
        }

        /// <summary>
        /// Maps each NAT library level one to one onto the logger's levels; any other value logs as
        /// Error.
        /// </summary>
        private static Melranex.Logging.Abstractions.LogLevel MapLog(MelranexLogLevel level) =>
            level switch
            {
                MelranexLogLevel.Trace => Melranex.Logging.Abstractions.LogLevel.Trace,
                MelranexLogLevel.Fatal => Melranex.Logging.Abstractions.LogLevel.Fatal,
                MelranexLogLevel.Warn => Melranex.Logging.Abstractions.LogLevel.Warn,
                MelranexLogLevel.Info => Melranex.Logging.Abstractions.LogLevel.Info,
                MelranexLogLevel.Debug => Melranex.Logging.Abstractions.LogLevel.Debug,
                MelranexLogLevel.Error => Melranex.Logging.Abstractions.LogLevel.Error,
                _ => Melranex.Logging.Abstractions.LogLevel.Error,
            };
    }
}
