// Stand-in for a running configuration of the packet NAT engine: keeps the client list, reports its changes and logs every call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Nat.Entities;
using LorbeRel.Nat.Interfaces;
using LorbeRel.Nat.Mapping;

namespace LorbeRel.Nat
{
    internal class NatConfiguration : INatConfiguration, INatRouting
    {
        private static readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly NatOptions _options;
        private readonly object _lock = new object();
        private HashSet<IPAddress> _clients = new HashSet<IPAddress>();
        private bool _stopped;

        public NatConfiguration(NatOptions options)
        {
            _options = options;
        }

        public IPAddress[] Clients
        {
            set
            {
                Log(_options, MelranexLogLevel.Info, $"NatConfiguration.Clients = [{string.Join(", ", value ?? Array.Empty<IPAddress>())}]");
                var next = new HashSet<IPAddress>(value ?? Array.Empty<IPAddress>());
                IPAddress[] added;
                IPAddress[] removed;

                lock (_lock)
                {
                    added = next.Except(_clients).ToArray();
                    removed = _clients.Except(next).ToArray();
                    _clients = next;
                }

                foreach (var client in removed)
                {
                    _options.OnClientDisconnected?.Invoke(client);
                }

                foreach (var client in added)
                {
                    _options.OnClientConnected?.Invoke(client);
                }
            }
        }

        public INatRouting Routing => this;

        public void SetClientsRights(Ip4 client, ClientRights rights)
        {
            Log(_options, MelranexLogLevel.Info, $"NatRouting.SetClientsRights(client: {client}, rights: {rights})");
        }

        public void Stop()
        {
            Log(_options, MelranexLogLevel.Info, "NatConfiguration.Stop()");

            IPAddress[] clients;

            lock (_lock)
            {
                if (_stopped)
                {
                    return;
                }

                _stopped = true;
                clients = _clients.ToArray();
                _clients.Clear();
            }

            foreach (var client in clients)
            {
                _options.OnClientDisconnected?.Invoke(client);
            }
        }

        public void SetTargetDevice(bool isVpnOn)
        {
            Log(_options, MelranexLogLevel.Info, $"NatConfiguration.SetTargetDevice(isVpnOn: {isVpnOn})");
        }

        internal static void Log(NatOptions options, MelranexLogLevel level, string message)
        {
            if (options.OnLogAction != null)
            {
                if (level >= options.LogLevel)
                {
                    options.OnLogAction(level, message);
                }

                return;
            }

            _log.Info(message);
        }
    }
}
