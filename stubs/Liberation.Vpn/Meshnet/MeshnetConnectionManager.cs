// Stand-in for the libtelio meshnet connection manager: keeps the meshnet state and peers in memory, generates real X25519 keys and logs every call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Liberation.Vpn.Meshnet.Models;
using Liberation.Vpn.VPN;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using Newtonsoft.Json.Linq;

namespace Liberation.Vpn.Meshnet
{
    public class MeshnetConnectionManager : IMeshnetConnectionManager
    {
        private const int KeyLength = 32;
        private static readonly BigInteger FieldPrime = BigInteger.Pow(2, 255) - 19;

        private readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        private readonly object _sync = new object();
        private readonly HashSet<string> _peers = new HashSet<string>();
        private MeshnetLibraryState _state = MeshnetLibraryState.Disabled;

        public event EventHandler<MeshnetErrorOccurredEventArgs> ErrorOccurred;

        public event EventHandler<MeshnetPeerStatusArgs> PeerStatusChanged;

        public Task<MeshnetKeyPair> GenerateKeys()
        {
            var privateKey = RandomNumberGenerator.GetBytes(KeyLength);
            var keyPair = new MeshnetKeyPair(Convert.ToBase64String(privateKey), Convert.ToBase64String(PublicKeyOf(privateKey)));
            _logger.Info($"GenerateKeys: public key {keyPair.PublicKey}");
            return Task.FromResult(keyPair);
        }

        public Task<MeshnetLibraryStatus> Enable(string privateKey)
        {
            _logger.Info($"Enable with a private key of {privateKey?.Length ?? 0} characters");
            byte[] key = null;
            try
            {
                key = Convert.FromBase64String(privateKey ?? string.Empty);
            }
            catch (FormatException)
            {
            }

            if (key == null || key.Length != KeyLength)
            {
                var error = new VpnManagerError(VpnManagerErrorType.InvalidPrivateKey, "Meshnet private key is not a base64 32-byte key");
                _logger.Error(error.ErrorMessage);
                ErrorOccurred?.Invoke(this, new MeshnetErrorOccurredEventArgs(error));
                return Task.FromResult(MeshnetLibraryStatus.Failed);
            }

            lock (_sync)
            {
                if (_state == MeshnetLibraryState.Disabled)
                {
                    _state = MeshnetLibraryState.Disconnected;
                }
            }

            _logger.Info($"Meshnet enabled, public key {Convert.ToBase64String(PublicKeyOf(key))}");
            return Task.FromResult(MeshnetLibraryStatus.Enabled);
        }

        public Task<MeshnetLibraryStatus> Disable(bool isExitNodeConnected)
        {
            _logger.Info($"Disable (exit node connected: {isExitNodeConnected})");
            string[] removedPeers;
            lock (_sync)
            {
                _state = MeshnetLibraryState.Disabled;
                removedPeers = _peers.ToArray();
                _peers.Clear();
            }

            RaisePeerStatus(removedPeers, VpnState.Disconnected);
            return Task.FromResult(MeshnetLibraryStatus.Enabled);
        }

        public Task<MeshnetLibraryStatus> Setup(string configuration, string deviceIp, string[] dnsHosts)
        {
            _logger.Info($"Setup: device IP {deviceIp}, DNS [{string.Join(",", dnsHosts ?? Array.Empty<string>())}], configuration of {configuration?.Length ?? 0} characters");
            var hostnames = ReadPeerHostnames(configuration);
            string[] added;
            string[] removed;
            lock (_sync)
            {
                if (_state == MeshnetLibraryState.Disabled)
                {
                    _logger.Warn("Setup called while meshnet is disabled");
                    return Task.FromResult(MeshnetLibraryStatus.Failed);
                }

                added = hostnames.Where(hostname => !_peers.Contains(hostname)).ToArray();
                removed = _peers.Where(hostname => !hostnames.Contains(hostname)).ToArray();
                _peers.ExceptWith(removed);
                _peers.UnionWith(added);
                _state = MeshnetLibraryState.Connected;
            }

            RaisePeerStatus(removed, VpnState.Disconnected);
            RaisePeerStatus(added, VpnState.Connected);
            return Task.FromResult(MeshnetLibraryStatus.Enabled);
        }

        public Task<MeshnetLibraryState> GetMeshnetState()
        {
            lock (_sync)
            {
                _logger.Info($"GetMeshnetState: {_state}, {_peers.Count} peers");
                return Task.FromResult(_state);
            }
        }

        private void RaisePeerStatus(IEnumerable<string> hostnames, VpnState state)
        {
            foreach (var hostname in hostnames)
            {
                _logger.Info($"Peer {hostname} is {state}");
                PeerStatusChanged?.Invoke(this, new MeshnetPeerStatusArgs(state, hostname));
            }
        }

        // The meshnet map as the API sends it: a JSON object whose "peers" carry a "hostname".
        private HashSet<string> ReadPeerHostnames(string configuration)
        {
            var hostnames = new HashSet<string>();
            try
            {
                if (JToken.Parse(configuration ?? string.Empty) is JObject map && map["peers"] is JArray peers)
                {
                    hostnames.UnionWith(peers.OfType<JObject>()
                        .Select(peer => (string)peer["hostname"])
                        .Where(hostname => !string.IsNullOrEmpty(hostname)));
                }
            }
            catch (Newtonsoft.Json.JsonException exception)
            {
                _logger.Warn($"Meshnet configuration is not JSON, no peers read: {exception.Message}");
            }

            return hostnames;
        }

        // X25519 (RFC 7748): the public key is the clamped private scalar times the base point u = 9.
        private static byte[] PublicKeyOf(byte[] privateKey)
        {
            var scalar = (byte[])privateKey.Clone();
            scalar[0] &= 248;
            scalar[31] &= 127;
            scalar[31] |= 64;
            var k = new BigInteger(scalar, isUnsigned: true);

            BigInteger x1 = 9, x2 = 1, z2 = 0, x3 = 9, z3 = 1;
            var swap = 0;
            for (var t = 254; t >= 0; t--)
            {
                var bit = (int)((k >> t) & 1);
                swap ^= bit;
                if (swap == 1)
                {
                    (x2, x3) = (x3, x2);
                    (z2, z3) = (z3, z2);
                }

                swap = bit;
                var a = x2 + z2;
                var aa = Mod(a * a);
                var b = x2 - z2;
                var bb = Mod(b * b);
                var e = aa - bb;
                var c = x3 + z3;
                var d = x3 - z3;
                var da = Mod(d * a);
                var cb = Mod(c * b);
                x3 = Mod(BigInteger.Pow(da + cb, 2));
                z3 = Mod(x1 * BigInteger.Pow(da - cb, 2));
                x2 = Mod(aa * bb);
                z2 = Mod(e * (aa + 121665 * e));
            }

            if (swap == 1)
            {
                (x2, x3) = (x3, x2);
                (z2, z3) = (z3, z2);
            }

            var u = Mod(x2 * BigInteger.ModPow(z2, FieldPrime - 2, FieldPrime));
            var result = new byte[KeyLength];
            u.TryWriteBytes(result, out _, isUnsigned: true);
            return result;
        }

        private static BigInteger Mod(BigInteger value)
        {
            var result = value % FieldPrime;
            return result.Sign < 0 ? result + FieldPrime : result;
        }
    }
}
