/*
 * Exercises the meshnet service through a container built like the service's own: key and machine
 * identifier storage, applying a peer map to packet divert, firewall and NAT routing, and the
 * mapping of library results to MeshnetReturnStatus. The constructor wraps the two Meshnet config
 * files in SavedFile and reads two registry keys from StandInState. Dispose disposes the
 * container, then the SavedFile objects, then writes the keys back, so tests may delete files and
 * change keys. Map builds the peer map the way the app sends it. EnableLibrary turns the
 * connection library on before Setup, and CaptureNatLog copies the NAT log into a list a test can
 * search.
 */
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using Autofac;
using Liberation.Native.Firewall.Net;
using Liberation.OS.Crypto;
using Liberation.PacketDivert;
using Liberation.Vpn.Meshnet;
using LorbeRel.Core.Interfaces.FileInteraction;
using LorbeRel.Core.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.Meshnet.Contracts;
using LorbeRel.Infrastructure.Api;
using LorbeRel.Nat.Interfaces;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Service.Settings.Storage.Meshnet;
using LorbeRel.ServiceProxy.Meshnet;
using Melranex.Communication.Ipc.AutoFac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorbeRel.Service.Tests
{
    public class MeshnetTests : IDisposable
    {
        private const string CryptographyKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography";
        private const string TcpipKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";

        private readonly MelranexContainer _container = ServiceContainerBuilder.Build();
        private readonly string _meshnetFolder;
        private readonly SavedFile[] _savedFiles;
        private readonly Dictionary<string, JToken> _savedKeys = new Dictionary<string, JToken>();

        public MeshnetTests()
        {
            // Both config files sit in a Meshnet folder under the program data path that the
            // container resolves.
            _meshnetFolder = Path.Combine(_container.Resolve<IDirectoryPathProvider>().GetProgramDataPath(), "Meshnet");
            _savedFiles = new[] { new SavedFile(KeysFile), new SavedFile(UuidFile) };

            foreach (var key in new[] { CryptographyKey, TcpipKey })
            {
                // Only the two named keys are taken from the registry snapshot and later written
                // back one by one.
                _savedKeys[key] = StandInState.ReadRegistry()[key];
            }
        }

        private string KeysFile => Path.Combine(_meshnetFolder, "meshnetKeys.config");

        private string UuidFile => Path.Combine(_meshnetFolder, "meshnetIdentifier.config");

        private IMeshnetManagerTunnelGrpc Tunnel => _container.Resolve<IMeshnetManagerTunnelGrpc>();

        public void Dispose()
        {
            _container.Dispose();
            foreach (var saved in _savedFiles)
            {
                saved.Dispose();
            }

            foreach (var saved in _savedKeys)
            {
                StandInState.SetRegistryKey(saved.Key, saved.Value);
            }
        }

        [Fact]
        public async Task KeysAreReusedPerUserRenewedForAnotherAndReadBackFromStorage()
        {
            var first = await Tunnel.GetPublicKey(4101);
            // A second call for the same user returns the same public key.
            Assert.Equal(first, await Tunnel.GetPublicKey(4101));

            // GetPrivateKey is XOR-encoded with the user id in hex; it is the stored pair's private half.
            var privateKey = Encoding.UTF8.GetString(Xor(await Tunnel.GetPrivateKey(4101), 4101.ToString("x")));
            // A decoded private key is 32 bytes. The keys file must not contain it as plain
            // base64.
            Assert.Equal(32, Convert.FromBase64String(privateKey).Length);
            Assert.DoesNotContain(privateKey, File.ReadAllText(KeysFile));

            // A new MeshnetKeysStorage reads the file itself, so the pair must have been written
            // there, not only held by the tunnel.
            var stored = await new MeshnetKeysStorage(_container.Resolve<IDirectoryPathProvider>()).GetKeys();
            Assert.Equal((privateKey, first, 4101), (stored.PrivateKey, stored.PublicKey, stored.UserId));

            // A different user gets a new pair. Asking for 4101 again then yields yet another key,
            // since the stored pair now belongs to 4102.
            var other = await Tunnel.GetPublicKey(4102);
            Assert.NotEqual(first, other);
            Assert.NotEqual(first, await Tunnel.GetPublicKey(4101));

            // CleanupKeys removes the keys file.
            await Tunnel.CleanupKeys();
            Assert.False(File.Exists(KeysFile));
        }

        [Fact]
        public async Task MachineUuidComesFromStorageThenRegistryThenANewGuid()
        {
            const string registryGuid = "5a7c1e20-3b4d-4e5f-8a9b-0c1d2e3f4a5b";
            // With the registry value cleared and CleanupKeys called, the test expects the first
            // call to produce a new GUID.
            StandInState.SetRegistryKey(CryptographyKey, null);
            await Tunnel.CleanupKeys();

            var generated = await Tunnel.GetMachineUUID();
            Assert.True(Guid.TryParse(generated, out _));
            StandInState.SetRegistryKey(CryptographyKey, new JObject { ["MachineGuid"] = registryGuid });
            // The generated value is stored, so a registry value set afterwards does not replace
            // it.
            Assert.Equal(generated, await Tunnel.GetMachineUUID());

            // A blank stored value counts as missing: the registry value is taken and stored.
            File.WriteAllText(UuidFile, MachineProtectedData.Encrypt("  "));
            Assert.Equal(registryGuid, await Tunnel.GetMachineUUID());
            StandInState.SetRegistryKey(CryptographyKey, null);
            // With the registry value removed again, the value stored from the registry still
            // answers.
            Assert.Equal(registryGuid, await Tunnel.GetMachineUUID());
        }

        [Fact]
        public async Task SetupAppliesFirewallAndRoutingPerPeerPermission()
        {
            var routing = _container.Resolve<IDraviRelRoutingManager>();
            var natLog = CaptureNatLog();
            var connected = new List<IPAddress>();
            var peers = new List<string>();
            // NAT is started and ClientConnected hooked before Setup, so connections made during
            // Setup are recorded.
            await routing.StartNat();
            routing.ClientConnected = connected.Add;
            var service = _container.Resolve<IMeshnetManagerService>();
            // Each peer state change is recorded as hostname:state, for example
            // "alpha.test:Connected".
            service.MeshnetPeerStatusChanged = args => peers.Add($"{args.Hostname}:{args.PeerState}");
            await EnableLibrary();

            Assert.Equal(MeshnetReturnStatus.Enabled, await service.Setup(Map(), new[] { "103.86.96.100" }));

            // Both peers allow incoming connections, so both addresses are whitelisted on the
            // MelranexLynx adapter.
            Assert.Equal("adapter: MelranexLynx, whitelist: [100.64.7.2, 100.64.7.3]",
                ((PacketDivertManager)_container.Resolve<IPacketDivertManager>()).ActiveRules["MeshnetLayers"]);
            // Only alpha allows traffic routing. Its address alone reaches ClientConnected and the
            // NAT log, with LocalNetworkAccess from its local network permission.
            Assert.Equal(new[] { IPAddress.Parse("100.64.7.2") }, connected);
            Assert.Contains(natLog, line => line.Contains("client: 100.64.7.2, rights: LocalNetworkAccess=True"));
            Assert.DoesNotContain(natLog, line => line.Contains("client: 100.64.7.3"));
            // Of the two DERP entries, only the one with a parseable IPv4 is kept; "derp" is
            // dropped.
            Assert.Equal(new[] { IPAddress.Parse("198.51.100.10") }, _container.Resolve<IDerpServersRepository>().GetAll());
            Assert.Contains("alpha.test:Connected", peers);
            Assert.Contains("beta.test:Connected", peers);

            // One unparseable address makes the reapply return Failed. Afterwards the whitelist
            // still holds alpha, and IpEnableRouter in the Tcpip key reads 0.
            Assert.Equal(MeshnetReturnStatus.Failed, await service.ReapplyPeersPermissions(new[] { "100.64.7.3", "no-address" }));
            Assert.Contains("100.64.7.2", ((PacketDivertManager)_container.Resolve<IPacketDivertManager>()).ActiveRules["MeshnetLayers"]);
            Assert.Equal(0, (int)StandInState.ReadRegistry()[TcpipKey]["IpEnableRouter"]);
        }

        [Fact]
        public async Task SetupFallsBackToTheNativeFirewallWhenPacketDivertFails()
        {
            var firewallLog = new List<string>();
            var identity = new FeatureIdentity(Guid.NewGuid(), "test", "test");
            var firewall = new Firewall(identity, identity, identity, identity, identity, identity, identity, identity, "test", firewallLog.Add);
            // A child scope registers a packet divert proxy that throws on MeshnetLayersReapply
            // and a native firewall whose calls go into firewallLog. MeshnetManagerService is
            // registered again as a singleton in the scope, so the instance built there takes
            // these two instead of the root container's.
            using var scope = _container.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(DispatchProxy.Create<IPacketDivertManager, FailingPacketDivert>());
                builder.RegisterInstance<INativeFirewall>(new NativeFirewallWrapper(firewall));
                builder.RegisterType<MeshnetManagerService>().As<IMeshnetManagerService>().SingleInstance();
            });
            var service = scope.Resolve<IMeshnetManagerService>();
            await EnableLibrary();

            Assert.Equal(MeshnetReturnStatus.Enabled, await service.Setup(Map(), Array.Empty<string>()));
            // With packet divert failing, the whitelist goes through the native firewall instead,
            // with both peer addresses and luid 0.
            Assert.Contains(firewallLog, line => line.StartsWith("Firewall.EnableMeshnetRules(interface: MelranexLynx, luid: 0, whitelist: [100.64.7.2, 100.64.7.3])"));

            await service.DisableAppliedRules();
            Assert.Contains(firewallLog, line => line.StartsWith("Firewall.DisableMeshnetRules") && line.EndsWith("meshnet rules False"));
        }

        [Fact]
        public async Task EnableAndDisableMapTheLibraryStatus()
        {
            Assert.Equal(MeshnetReturnStatus.Enabled, await Tunnel.EnableMeshnet(4103));
            // After enabling, the state is Disconnected, not Connected.
            Assert.Equal(MeshnetState.Disconnected, await Tunnel.GetMeshnetState());

            Assert.Equal(MeshnetReturnStatus.Enabled, await Tunnel.DisableMeshnet());
            Assert.Equal(MeshnetState.Disabled, await Tunnel.GetMeshnetState());
            // DisableMeshnet reports Enabled even when the library is already disabled. Setup on a
            // disabled library returns Failed.
            Assert.Equal(MeshnetReturnStatus.Enabled, await Tunnel.DisableMeshnet());
            Assert.Equal(MeshnetReturnStatus.Failed, await Tunnel.Setup(Map(), Array.Empty<string>()));

            // Stored keys of this user whose private key the library refuses.
            await new MeshnetKeysStorage(_container.Resolve<IDirectoryPathProvider>())
                .Save(new MeshnetKeys { PrivateKey = "not-a-key", PublicKey = "x", UserId = 4103 });
            // Enable reuses the stored keys of user 4103. Their private key is refused, so
            // enabling fails and the state stays Disabled.
            Assert.Equal(MeshnetReturnStatus.Failed, await Tunnel.EnableMeshnet(4103));
            Assert.Equal(MeshnetState.Disabled, await Tunnel.GetMeshnetState());
        }

        private async Task EnableLibrary()
        {
            var library = _container.Resolve<IMeshnetConnectionManager>();
            // The library is enabled with a freshly generated key, apart from the keys the tunnel
            // stores.
            await library.Enable((await library.GenerateKeys()).PrivateKey);
        }

        // The map as the app sends it: the library configuration XOR-encoded with the session key.
        private MeshnetMap Map()
        {
            var configuration = JsonConvert.SerializeObject(new { peers = new[] { new { hostname = "alpha.test" }, new { hostname = "beta.test" } } });
            // The key comes from the IRandomEncryptionSession of the same container, the session
            // the service resolves to decode Data.
            var data = StringXorEncryptor.Encrypt(configuration, _container.Resolve<IRandomEncryptionSession>().GeneratedKey);
            return new MeshnetMap
            {
                Addresses = new[] { "100.64.7.1" },
                JsonResponse = new MeshnetMapJsonResponse { Data = Convert.ToBase64String(data) },
                Dns = new MeshnetMapDns { Hosts = new[] { "alpha.test", "beta.test" } },
                DerpServers = new[] { new MeshnetMapDerpServer { Ipv4 = "198.51.100.10" }, new MeshnetMapDerpServer { Ipv4 = "derp" } },
                Peers = new[]
                {
                    new MeshnetMapPeer { Hostname = "alpha.test", Addresses = new[] { "100.64.7.2" }, AllowIncomingConnections = true, AllowPeerTrafficRouting = true, AllowPeerLocalNetworkAccess = true },
                    new MeshnetMapPeer { Hostname = "beta.test", Addresses = new[] { "100.64.7.3" }, AllowIncomingConnections = true }
                }
            };
        }

        private List<string> CaptureNatLog()
        {
            var lines = new List<string>();
            var options = _container.Resolve<INatBuilder>().Options;
            var log = options.OnLogAction;
            // The earlier log action is wrapped, not replaced, so normal logging still runs. Only
            // the text is kept, not the level.
            options.OnLogAction = (level, text) =>
            {
                lines.Add(text);
                log(level, text);
            };
            return lines;
        }

        /// <summary>
        /// Each byte is XORed with the key's characters in turn. For user 4101 the key is "1005",
        /// so bytes 0 to 3 use '1', '0', '0', '5' and byte 4 starts again at '1'. XOR undoes
        /// itself, so the same call decodes.
        /// </summary>
        private static byte[] Xor(byte[] data, string key) => data.Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray();

        /// <summary>
        /// Answers every IPacketDivertManager call: MeshnetLayersReapply throws, methods returning
        /// bool return false, and all others return null.
        /// </summary>
        public class FailingPacketDivert : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == nameof(IPacketDivertManager.MeshnetLayersReapply)
                    ? throw new InvalidOperationException("driver not loaded")
                    : targetMethod.ReturnType == typeof(bool) ? false : null;
        }
    }
}
