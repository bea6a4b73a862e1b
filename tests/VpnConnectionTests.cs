/*
 * Runs VPN connections through the service's gRPC connection manager, or straight through its
 * engine, and records what the service reports back over a callback pipe. VpnCallbackRecorder
 * keeps every state and error report. StatesOf and ErrorsOf keep only the reports for one server
 * id, because connections from other tests can report on the same pipe. The tests check the config
 * file written for each protocol, the states and errors the app receives, and the error raised to
 * the caller. The template tests follow the OpenVPN TCP template from a local download to its
 * saved file copy and finally to the bundled one.
 */
using System.Net;
using System.Net.Sockets;
using Autofac;
using LazyCache;
using Liberation.Configuration;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Infrastructure.Downloads;
using LorbeRel.Infrastructure.HttpHandlers;
using LorbeRel.Infrastructure.Resiliency;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.Vpn.Configs;
using LorbeRel.Service.Vpn.ConfigTemplate;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;
using LorbeRel.Service.VpnService;
using LorbeRel.ServiceProxy.Vpn;
using Melranex.Communication.Ipc;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Communication.Ipc.AutoFac;
using Xunit;
using VpnState = Liberation.Vpn.VPN.VpnState;

namespace LorbeRel.Service.Tests
{
    // The app's side of the callback pipe: keeps every call the service makes on it.
    public class VpnCallbackRecorder : IVpnServiceCallbackGrpc, IGrpcService<IVpnServiceCallbackGrpc>
    {
        /// <summary>
        /// Filled from the pipe's calls while tests read it, so both the writes and StatesOf lock
        /// on the list itself.
        /// </summary>
        public List<VpnStateChangedArgsProxy> States { get; } = new();

        public List<VpnErrorOccurredArgsProxy> Errors { get; } = new();

        public Task OnVpnStateChanged(VpnStateChangedArgsProxy args)
        {
            // Locks the same list that StatesOf reads under a lock, so a read never overlaps an
            // add.
            lock (States) States.Add(args);
            return Task.CompletedTask;
        }

        public Task VpnErrorOccurred(VpnErrorOccurredArgsProxy args)
        {
            lock (Errors) Errors.Add(args);
            return Task.CompletedTask;
        }
    }

    public class VpnConnectionTests : IDisposable
    {
        private static readonly string TcpTemplateCopy = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "configs", "templates", "tcp.xslt");

        /// <summary>
        /// One container per test instance, since xUnit builds a new instance for each test.
        /// </summary>
        private readonly MelranexContainer _service = ServiceContainerBuilder.Build();
        private readonly VpnCallbackRecorder _app = new();
        private readonly AppCallbackPipe<IVpnServiceCallbackGrpc> _callbackPipe;

        public VpnConnectionTests()
        {
            // Opens the pipe to the recorder, so reports the service sends during the test arrive
            // in _app.
            _callbackPipe = new AppCallbackPipe<IVpnServiceCallbackGrpc>(_app);
        }

        /// <summary>
        /// Resolved on each access, so the proxy and the engine come from this test's container.
        /// </summary>
        private IVpnConnectionManagerGrpc Proxy => _service.Container.Resolve<IVpnConnectionManagerGrpc>();

        private IVpnConnectionManager Engine => _service.Container.Resolve<IVpnConnectionManager>();

        public void Dispose()
        {
            _callbackPipe.Dispose();
            // The service container is not disposed: the proxy handles the engine's last status events in
            // async void handlers that may still resolve from it after the test returns.
        }

        [Fact]
        public async Task OpenVpnConnectWritesTheConfigAndReportsConnectedThenDisconnectedWithTheElapsedTime()
        {
            var proxy = Proxy;
            await proxy.Connect(new VpnConnectionProxy
            {
                ServerIp = "198.51.100.7", ServerDomain = "nl7.example.test", ServerId = 4007,
                VpnProtocol = VpnProtocolProxy.OpenVpnUdp, UserName = "user", Password = "secret"
            });

            // The config path of the engine's current connection, which holds the server's address
            // and domain name.
            var config = await File.ReadAllTextAsync(Engine.VpnStatus.Connection.ConfigPath);
            Assert.Contains("198.51.100.7", config);
            Assert.Contains("nl7.example.test", config);
            Assert.Equal("user", Engine.VpnStatus.Connection.UserName);
            // Wait.Until polls up to 100 times 50 ms apart, about five seconds, and then asserts
            // the condition.
            await Wait.Until(() => StatesOf(4007).Contains(VpnStateProxy.Connected));
            // A short pause so that the time since the last state change is measurably above zero
            // at the query below.
            await Task.Delay(20);

            var status = await proxy.GetCurrentConnection();
            Assert.Equal(VpnStateProxy.Connected, status.State);
            Assert.Equal(4007, status.Connection.ServerId);
            Assert.True(status.DurationSinceLastStateChange > TimeSpan.Zero);

            await proxy.Disconnect();
            await Wait.Until(() => StatesOf(4007).Contains(VpnStateProxy.Disconnected));

            // Connecting, Protected and Disconnecting are not reported to the app.
            Assert.Equal(new[] { VpnStateProxy.Connected, VpnStateProxy.Disconnected }, StatesOf(4007));
            // The Disconnected report carries a duration since the last change that is at least as
            // long as the one seen while connected.
            Assert.True(_app.States.Last(s => s.Connection?.ServerId == 4007).DurationSinceLastStateChange >= status.DurationSinceLastStateChange);
            status = await proxy.GetCurrentConnection();
            Assert.Equal(VpnStateProxy.Disconnected, status.State);
            // Once disconnected, the current status carries no connection.
            Assert.Null(status.Connection);
        }

        [Fact]
        public async Task MelranexLynxConnectWritesTheTunnelConfigFromTheCredentials()
        {
            // The credentials give the keys that are written into the tunnel config; DnsHosts
            // gives the DNS line.
            await Proxy.Connect(new VpnConnectionProxy
            {
                ServerIp = "198.51.100.9", ServerId = 9, VpnProtocol = VpnProtocolProxy.NordlynxTcp,
                DnsHosts = new[] { "103.86.96.100" },
                VpnCredentials = new[] { LynxCredentials(("private_key", "cHJpdmF0ZQ=="), ("public_key", "cHVibGlj")) }
            });

            var status = Engine.VpnStatus;
            var config = await File.ReadAllTextAsync(status.Connection.ConfigPath);
            Assert.Contains("PrivateKey = cHJpdmF0ZQ==", config);
            Assert.Contains("PublicKey = cHVibGlj", config);
            Assert.Contains("Endpoint = 198.51.100.9:51820", config);
            Assert.Contains("DNS = 103.86.96.100", config);
            // Unlike the OpenVPN test, the engine reads Connected as soon as Connect returns, so
            // there is no wait.
            Assert.Equal(VpnState.Connected, status.State);
            Assert.Equal("10.5.0.2", status.AssignedIpInformation.Ipv4IpAddress.ToString());

            await Proxy.Disconnect();
            Assert.Equal(VpnState.Disconnected, Engine.VpnStatus.State);
        }

        [Fact]
        public async Task MelranexLynxWithoutCredentialsReachesTheAppAsGenericErrorAndIsRethrown()
        {
            // Without credentials, Connect throws, and the same message reaches the app as one
            // Generic error in the Disconnected state.
            var e = await Assert.ThrowsAsync<LorbeRelCoreException>(() => Proxy.Connect(
                new VpnConnectionProxy { ServerIp = "198.51.100.9", ServerId = 4014, VpnProtocol = VpnProtocolProxy.NordlynxTcp }));

            Assert.Equal("Failed to get the MelranexLynx configuration.", e.Message);
            var error = Assert.Single(ErrorsOf(4014));
            Assert.Equal(VpnErrorTypeProxy.Generic, error.Error.ErrorType);
            Assert.Equal(e.Message, error.Error.Message);
            Assert.Equal(VpnStateProxy.Disconnected, error.State);
            Assert.Equal(VpnState.Disconnected, Engine.VpnStatus.State);
        }

        [Fact]
        public async Task MissingServerPublicKeyNamesTheServerInTheErrorSentToTheApp()
        {
            // A private key without a public key gives a message that names server 4015.
            var e = await Assert.ThrowsAsync<LorbeRelCoreException>(() => Proxy.Connect(new VpnConnectionProxy
            {
                ServerIp = "198.51.100.9", ServerId = 4015, VpnProtocol = VpnProtocolProxy.NordlynxTcp,
                VpnCredentials = new[] { LynxCredentials(("private_key", "cHJpdmF0ZQ==")) }
            }));

            Assert.Equal("Failed to get the MelranexLynx server configuration for server 4015.", e.Message);
            Assert.Equal(e.Message, Assert.Single(ErrorsOf(4015)).Error.Message);
        }

        [Fact]
        public async Task MissingConfigFileReachesTheAppAsConfigNotFound()
        {
            // The proxy is resolved before the engine is used directly, and the error below still
            // reaches the app through the pipe.
            _ = Proxy;
            var connection = new VpnConnectionProxy { ServerIp = "198.51.100.10", ServerId = 4010, VpnProtocol = VpnProtocolProxy.OpenVpnUdp };
            // A random .ovpn path that does not exist. The Tag carries the proxy connection so the
            // error report holds server id 4010.
            await Engine.Connect(new VpnConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ovpn"), "u", "p", "OpenVpn") { Tag = connection });

            await Wait.Until(() => ErrorsOf(4010).Any());
            var error = Assert.Single(ErrorsOf(4010));
            Assert.Equal(VpnErrorTypeProxy.ConfigNotFound, error.Error.ErrorType);
            Assert.Equal(VpnState.Disconnected, Engine.VpnStatus.State);
            // Only the error is reported for this server: the app gets no state change for it.
            Assert.Empty(StatesOf(4010));
        }

        [Fact]
        public async Task FailedDownloadFallsBackToTheLastGoodFileCopy()
        {
            // The saved copy of the TCP template is restored when the test ends.
            using var saved = new SavedFile(TcpTemplateCopy);
            using var server = new LocalServer();
            const string path = "/configs/templates/ovpn/tcp.xslt";
            // The bundled template with a marker line inserted, so the served text can be told
            // apart from the bundled one.
            var good = (await File.ReadAllTextAsync(BundledTcpTemplate())).Replace("client&#10;", "# served&#10;client&#10;");
            server.Files[path] = (200, good);
            var online = new FileBackedOpenVpnConfigTemplate(VpnProtocol.OpenVpnTcp,
                new RemoteOpenVpnConfigTemplate(Downloader(server.Url), VpnProtocol.OpenVpnTcp));
            // A good download is returned and saved as the file copy.
            Assert.Equal(good, await online.Read());

            // A download that is no template keeps the last good copy.
            server.Files[path] = (200, "<html>maintenance</html>");
            Assert.Equal(good, await online.Read());
            Assert.Equal(good, await File.ReadAllTextAsync(TcpTemplateCopy));

            // The downloader points at a closed port, so the read falls back to the saved copy.
            var offline = new FileBackedOpenVpnConfigTemplate(VpnProtocol.OpenVpnTcp,
                new RemoteOpenVpnConfigTemplate(Downloader(ClosedUrl()), VpnProtocol.OpenVpnTcp));
            Assert.Equal(good, await offline.Read());
        }

        [Fact]
        public async Task WithoutDownloadOrFileCopyTheBundledTemplateBuildsTheConfig()
        {
            using var saved = new SavedFile(TcpTemplateCopy);
            if (File.Exists(TcpTemplateCopy))
            {
                File.Delete(TcpTemplateCopy);
            }

            // Clears the cached template for TCP so that Build cannot reuse one from an earlier
            // test.
            new CachingService().Remove(new TemplateCacheKeyByVpnProtocol(VpnProtocol.OpenVpnTcp).Value);
            var openVpnConfig = new OpenVpnConfig(Downloader(ClosedUrl()), new Cache(),
                _service.Container.Resolve<ProxyContractsMapper>(), new SandboxAssembliesCacheProvider());

            var path = await openVpnConfig.Build(new VpnConnectionProxy
            {
                ServerIp = "198.51.100.11", ServerDomain = "de11.example.test", VpnProtocol = VpnProtocolProxy.OpenVpnXorTCP
            });

            var config = await File.ReadAllTextAsync(path);
            // The config starts with the bundled template filled in with the server's address and
            // domain.
            Assert.StartsWith("client\ndev tun\nproto tcp\nremote 198.51.100.11 443\nverify-x509-name CN=de11.example.test\n", config);
            // Building from the bundled template does not write a file copy.
            Assert.False(File.Exists(TcpTemplateCopy));
        }

        // Other tests' connections may call the same pipe: each test looks at its own server only.
        private VpnStateProxy[] StatesOf(long serverId)
        {
            lock (_app.States) return _app.States.Where(s => s.Connection?.ServerId == serverId).Select(s => s.State).ToArray();
        }

        private VpnErrorOccurredArgsProxy[] ErrorsOf(long serverId)
        {
            lock (_app.Errors) return _app.Errors.Where(e => e.Connection?.ServerId == serverId).ToArray();
        }

        /// <summary>
        /// Makes lynx credentials from key and value pairs. ToDictionary throws if a key is given
        /// twice.
        /// </summary>
        private static VpnCredentials LynxCredentials(params (string Key, string Value)[] metadata) =>
            new() { Protocol = VpnProtocol.MelranexLynx, Metadata = metadata.ToDictionary(m => m.Key, m => m.Value) };

        /// <summary>
        /// The path of the bundled template, used as the base of the served file.
        /// </summary>
        private static string BundledTcpTemplate() =>
            new TemplateFallbackPathByVpnProtocol(VpnProtocol.Tcp, new SandboxAssembliesCacheProvider()).Value;

        /// <summary>
        /// A downloader that rotates over the single base URL given.
        /// </summary>
        private static FileDownloader Downloader(string baseUrl) =>
            new(new ResiliencyUrlRotator(baseUrl, null), null, new LoggingHandler { InnerHandler = new HttpClientHandler() });

        /// <summary>
        /// A URL on a port that LocalServer.FreePort reports, with nothing started on it, so
        /// connections to it fail.
        /// </summary>
        private static string ClosedUrl() => $"http://127.0.0.1:{LocalServer.FreePort()}/";
    }
}
