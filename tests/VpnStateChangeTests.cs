/*
 * Integration tests that resolve services from a freshly built service container and check how VPN
 * state changes drive split tunneling rules, leak blocking, IPv6 switching, the kill switch, TCP
 * connection killing and network-state notifications. Driver state is read from
 * PacketDivertManager.ActiveRules, keyed by rule name, and IPv6 state from the LWF status. Tests
 * that change persisted settings read them first and write them back in finally. Helpers write
 * small config files into a per-instance temp folder and build settings and statuses from them.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Autofac;
using Liberation.Network;
using Liberation.PacketDivert;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.Core.Vpn;
using LorbeRel.Infrastructure.Connectivity;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.Events;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Service.Security;
using LorbeRel.Service.Settings;
using LorbeRel.Service.Settings.Models;
using LorbeRel.Service.SplitTunneling;
using LorbeRel.Service.Vpn.Configs;
using LorbeRel.Service.VpnService.Notifications;
using MediatR;
using Melranex.Marshall.Core;
using Melranex.Marshall.IOCTL;
using Xunit;

namespace LorbeRel.Service.Tests
{
    public class VpnStateChangeTests : IDisposable
    {
        /// <summary>
        /// IPv4 address reported as assigned to the tunnel; the split tunneling test expects it in
        /// the rule text, while IPv6 gets no usable address.
        /// </summary>
        private static readonly AssignedIpInformation VpnAddresses = new AssignedIpInformation(IPAddress.Parse("10.5.0.2"), IPAddress.IPv6None);
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder and container.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("lorberel-vpnstate-").FullName;
        private readonly Melranex.Communication.Ipc.AutoFac.MelranexContainer _melranex = ServiceContainerBuilder.Build();
        private IContainer Container => _melranex.Container;

        public void Dispose()
        {
            // The container is disposed before the folder is deleted recursively with all files
            // the test wrote.
            _melranex.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SplitTunnelingIsAppliedOnProtectedReappliedOnChangeAndDisabledOnARealDisconnect()
        {
            var settings = Container.Resolve<ISettingsManager>();
            var saved = settings.GetSplitTunnelingSettings();
            var service = Container.Resolve<ISplitTunnelingService>();
            var manager = Container.Resolve<ISplitTunnelingServiceManager>();
            var driver = Container.Resolve<PacketDivertManager>();
            try
            {
                // Settings are enabled here but no VPN status has been handled yet, so no rule may
                // reach the driver.
                service.SetSplitTunnelingSettings(Settings(NewFile("first")));
                Assert.False(driver.ActiveRules.ContainsKey("SplitTunneling"));

                // A Protected status with addresses applies the rule, whose text holds both the
                // app path and the adapter address.
                manager.SplitTunnelingHandleVpnStatus(new VpnStatus(VpnState.Protected, null, false, VpnAddresses));
                Assert.Contains(Path.Combine(_folder, "first"), driver.ActiveRules["SplitTunneling"]);
                Assert.Contains("vpn adapter: 10.5.0.2", driver.ActiveRules["SplitTunneling"]);

                // While protected, a settings change is pushed to the driver at once.
                service.SetSplitTunnelingSettings(Settings(NewFile("second")));
                Assert.Contains(Path.Combine(_folder, "second"), driver.ActiveRules["SplitTunneling"]);

                manager.SplitTunnelingHandleVpnStatus(new VpnStatus(VpnState.Disconnected, null, true, null));
                Assert.True(driver.ActiveRules.ContainsKey("SplitTunneling"));
                manager.SplitTunnelingHandleVpnStatus(new VpnStatus(VpnState.Disconnected, null, false, null));
                Assert.False(driver.ActiveRules.ContainsKey("SplitTunneling"));

                // Disconnected, a change is only saved.
                service.SetSplitTunnelingSettings(Settings(NewFile("third")));
                Assert.False(driver.ActiveRules.ContainsKey("SplitTunneling"));
                // The status stays Enabled although no rule is active, showing the third change
                // was saved rather than applied.
                Assert.Equal(SplitTunnelingStatus.Enabled, service.GetSplitTunnelingStatus());
            }
            finally
            {
                settings.SetSplitTunnelingSettings(saved);
            }
        }

        [Fact]
        public async Task LeakGuardEnablesReappliesAndDisablesTheLeakBlockAndIpv6()
        {
            var guard = Container.Resolve<LeakGuard>();
            var driver = Container.Resolve<PacketDivertManager>();
            // Cast to the concrete type so the last IPv6 status it received can be read.
            var lwf = (MelranexLwf)Container.Resolve<IMelranexLwf>();
            var configs = Container.Resolve<IVpnConfigProvider>();

            // A Connected OpenVpn status disables IPv6 and adds a LeakBlock rule naming that
            // config's adapter.
            await guard.FixLeaks(Status(VpnState.Connected, false), configs.Get(VpnTechnology.OpenVpn), true);
            Assert.Equal(IPV6.DISABLED, lwf.Status);
            Assert.Contains(configs.Get(VpnTechnology.OpenVpn).AdapterDescription, driver.ActiveRules["LeakBlock"]);

            await guard.FixLeaks(Status(VpnState.Connected, false), configs.Get(VpnTechnology.MelranexLynx), true);
            // The trailing comma anchors the full description, so a second FixLeaks call is shown
            // to replace the rule with the new adapter rather than match a prefix.
            Assert.Contains($"adapter: {configs.Get(VpnTechnology.MelranexLynx).AdapterDescription},", driver.ActiveRules["LeakBlock"]);

            await guard.FixLeaks(Status(VpnState.Disconnected, true), configs.Get(VpnTechnology.MelranexLynx), true);
            Assert.True(driver.ActiveRules.ContainsKey("LeakBlock"));

            // Only the non-reconnecting disconnect removes the rule and turns IPv6 back on.
            await guard.FixLeaks(Status(VpnState.Disconnected, false), configs.Get(VpnTechnology.MelranexLynx), true);
            Assert.False(driver.ActiveRules.ContainsKey("LeakBlock"));
            Assert.Equal(IPV6.ENABLED, lwf.Status);
        }

        [Fact]
        public async Task LeakGuardFallsBackToTheFirewallAndTheOtherIpv6SwitchWhenTheDriversFail()
        {
            var firewall = Container.Resolve<INativeFirewall>();
            var interfaces = Container.Resolve<NetworkInterfaces>();
            // Built by hand so the packet driver and the LWF can be replaced with doubles that
            // fail on every call.
            var guard = new LeakGuard(firewall, interfaces, Container.Resolve<ICrashReporting>(),
                DispatchProxy.Create<IPacketDivertManager, FailingDriver>(), Container.Resolve<IWhitelistedAppsProvider>(),
                Container.Resolve<SettingsManager>(), new FailingLwf(), Container.Resolve<IDerpServersRepository>());
            var config = Container.Resolve<IVpnConfigProvider>().Get(VpnTechnology.OpenVpn);
            var status = Status(VpnState.Connected, false);
            status.Connection.Tag = new LorbeRel.Core.Models.VpnProxy.VpnConnectionProxy { ServerIp = "203.0.113.7" };

            await guard.FixLeaks(status, config, true);
            // With both drivers failing, leak protection shows up in the native firewall and IPv6
            // is switched through the network interfaces instead.
            Assert.True(firewall.IsLeakProtectionEnabled());
            Assert.False(interfaces.IsIpv6Enabled);

            await guard.FixLeaks(Status(VpnState.Disconnected, false), config, true);
            Assert.False(firewall.IsLeakProtectionEnabled());
            Assert.True(interfaces.IsIpv6Enabled);
        }

        [Fact]
        public async Task KillSwitchEndsItsAppOnARealDisconnectButSparesItOnAReconnect()
        {
            var settings = Container.Resolve<ISettingsManager>();
            var saved = settings.GetKillSwitchSettings();
            // A random name lets the kill switch match only this child process.
            var name = "ks" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var executable = Path.Combine(_folder, name);
            // Copying /bin/sleep and setting Unix file modes tie this test to Unix-like hosts.
            File.Copy("/bin/sleep", executable);
            File.SetUnixFileMode(executable, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            // sleep 600 keeps the child alive far longer than the test.
            using var child = System.Diagnostics.Process.Start(executable, "600");
            try
            {
                settings.SetKillSwitchSettings(new KillSwitchSettings(true, new[] { new AppInfo { Path = executable, Name = name } }));
                // The monitor's after-init hook is run directly; Single fails unless exactly one
                // KillSwitchConnectionMonitor is registered.
                await Container.Resolve<IEnumerable<IAfterInit>>().OfType<KillSwitchConnectionMonitor>().Single().OnAfterInit();
                var engine = Container.Resolve<IVpnConnectionManager>();
                var connection = new VpnConnection(NewFile("tunnel.conf"), "u", "p", "OpenVpn");

                await engine.Connect(connection);
                // A second Connect while connected acts as a reconnect, so the child must still be
                // running 500 ms later.
                await engine.Connect(connection);
                Assert.False(child.WaitForExit(500));

                await engine.Disconnect();
                // A real disconnect must end the child within five seconds.
                Assert.True(child.WaitForExit(5000));
            }
            finally
            {
                // Cleanup kills the child when the kill switch did not, so no sleep process
                // outlives the test.
                if (!child.HasExited)
                {
                    child.Kill();
                }

                settings.SetKillSwitchSettings(saved);
            }
        }

        [Fact]
        public async Task TcpKillerIsHandedTheEstablishedConnectionsOfTheGivenAddressOnly()
        {
            // Port 0 lets the system pick a free port.
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var client = new TcpClient(AddressFamily.InterNetwork);
            await client.ConnectAsync(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            // The accepted end is kept open so the connection stays established while the killer
            // runs.
            using var accepted = await listener.AcceptTcpClientAsync();
            // Cast to the concrete killer to read the connections it was last handed.
            var killer = (TcpConnectionKiller)Container.Resolve<ITcpConnectionKiller>();

            await Container.Resolve<ITcpConnectionKillerFacade>().KillMainAdapterTcpConnections(IPAddress.Loopback);

            Assert.Contains(killer.LastKilled, c => c.LocalEndPoint.Equals(client.Client.LocalEndPoint));
            Assert.All(killer.LastKilled, c => Assert.Equal(IPAddress.Loopback, c.LocalEndPoint.Address));
        }

        [Fact]
        public async Task NetworkStateNotificationIsHandledOnceByEachHandler()
        {
            var handlers = Container.Resolve<IEnumerable<INotificationHandler<OnNetworkStateChanged>>>().ToList();
            // The routing manager's handler must be the same instance the container gives for its
            // interface, so it is not created twice.
            Assert.Same(Container.Resolve<IDraviRelRoutingManager>(), Assert.Single(handlers.OfType<DraviRelRoutingManager>()));
            // No handler type may appear more than once, or a notification would be handled twice.
            Assert.Equal(handlers.Count, handlers.Select(h => h.GetType()).Distinct().Count());

            var events = Container.Resolve<EventsManager>();
            var before = events.GetEvents(nameof(OnNetworkStateChanged)).Length;
            await Container.Resolve<IEventFacade>().Publish(new OnNetworkStateChanged(VpnState.Connected));
            // One publish must add exactly one recorded event.
            Assert.Equal(before + 1, events.GetEvents(nameof(OnNetworkStateChanged)).Length);
        }

        /// <summary>
        /// Writes fixed content and overwrites any file of the same name.
        /// </summary>
        private string NewFile(string name)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, "Address = 10.5.0.2/32");
            return path;
        }

        /// <summary>
        /// Enabled, Exclude mode, with the given file as the single app.
        /// </summary>
        private static Settings.Models.SplitTunnelingSettings Settings(string app) =>
            new Settings.Models.SplitTunnelingSettings(true, ServiceSplitTunnelingMode.Exclude, new[] { new AppInfo { Path = app, Name = Path.GetFileName(app) } });

        /// <summary>
        /// Each call writes a config file with a new GUID name; assigned addresses are left null.
        /// </summary>
        private VpnStatus Status(VpnState state, bool isReconnecting) =>
            new VpnStatus(state, new VpnConnection(NewFile(Guid.NewGuid().ToString("N")), "u", "p", "OpenVpn"), isReconnecting, null);

        /// <summary>
        /// Methods returning bool answer false; every other call, void ones included, throws.
        /// </summary>
        public class FailingDriver : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.ReturnType == typeof(bool) ? false : throw new InvalidOperationException("driver failure");
        }

        private class FailingLwf : IMelranexLwf
        {
            /// <summary>
            /// Every IPv6 switch attempt throws the same IOCTL exception a failing device would.
            /// </summary>
            public void ChangeIPv6Status(IPV6 status) => throw new IOCTLException("device failure");
        }
    }
}
