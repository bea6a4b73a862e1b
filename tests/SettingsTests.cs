/*
 * Drives the service's settings through the gRPC settings interface of containers made by
 * ServiceContainerBuilder.Build. A second container stands for a service restart, so a test can
 * check what was written to the settings file and what was only held in memory. The
 * PacketDivertManager and INativeFirewall resolved from a container show what the settings applied
 * to the driver or the firewall. SavedFile snapshots the settings file when each test instance is
 * built and writes it back in Dispose. The last two tests hand the managers a FailingPacketDivert
 * so that they must use the firewall instead.
 */
using System.Reflection;
using System.ServiceProcess;
using Autofac;
using FeatureConfig.Abstractions;
using Liberation.PacketDivert;
using Liberation.PacketDivert.Wrapper;
using Liberation.Vpn.VPN;
using LorbeRel.Core.Common;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.Instrumentation;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.InternetKillSwitch;
using LorbeRel.Service.KillSwitch;
using LorbeRel.Service.LocalNetworking;
using LorbeRel.Service.Meshnet;
using LorbeRel.Service.NativeFirewall;
using LorbeRel.Service.Settings;
using LorbeRel.ServiceProxy.Settings;
using LorbeRel.Infrastructure.FileInteraction;
using Melranex.Communication.Ipc.AutoFac;
using Xunit;
using AppType = LorbeRel.Core.Models.Settings.AppType;
using OsProcess = System.Diagnostics.Process;

namespace LorbeRel.Service.Tests
{
    // Writes the real settings file; Dispose puts it back.
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// The file that both containers of a test load and save, so a write made through the first
        /// container is what the restarted one reads.
        /// </summary>
        private readonly string _settingsFile = Path.Combine(new DirectoryPathProvider().GetServiceVersionPath(), "lorberel-service.config");
        private readonly SavedFile _savedSettings;

        public SettingsTests()
        {
            // xUnit builds a new instance for each test method, so this snapshot is taken before
            // that test's containers touch the file, and each test starts from the same saved
            // state.
            _savedSettings = new SavedFile(_settingsFile);
        }

        /// <summary>
        /// Writes back the saved bytes, or deletes the file if there was none before the test.
        /// </summary>
        public void Dispose() => _savedSettings.Dispose();

        [Fact]
        public async Task KillSwitchSettingsComeBackAfterRestartAndThePauseDoesNot()
        {
            // A fresh temporary folder holds the copied executable, and the finally block deletes
            // it with everything in it.
            var folder = Directory.CreateTempSubdirectory("lrks").FullName;
            // A copy of sleep under a random name such as "lrks1a2b3c4d", so the kill switch
            // matches this test's process by its own path.
            var exe = Path.Combine(folder, "lrks" + Guid.NewGuid().ToString("N")[..8]);
            // Never created: the kill-switch list is expected to keep a path that has no file
            // behind it.
            var other = Path.Combine(folder, "lrx" + Guid.NewGuid().ToString("N")[..8]);
            File.Copy("/bin/sleep", exe);
            // Sleeps 60 seconds, longer than the 500 ms and 5000 ms waits below, so an exit here
            // can only come from the kill switch.
            using var process = OsProcess.Start(exe, "60");
            try
            {
                using (var container = ServiceContainerBuilder.Build())
                {
                    var grpc = container.Resolve<ISettingsGrpc>();
                    // The second entry differs from the first only in letter case, and the restart
                    // expects only the first and third entries to remain. So the case-only
                    // duplicate is dropped and the first entry's name and AppType are kept.
                    await grpc.SetKillSwitch(new KillSwitchSettingsProxy
                    {
                        Enabled = true,
                        Applications =
                        {
                            new AppInfoProxy { Path = exe, Name = "sleeper", StartupArgs = "60", AppType = AppType.Regular },
                            new AppInfoProxy { Path = exe.ToUpperInvariant(), Name = "same", StartupArgs = "60" },
                            new AppInfoProxy { Path = other, Name = "other", StartupArgs = "-x", AppType = AppType.Service }
                        }
                    });
                    // The pause comes before TerminateAppsIfEnabled, and the process is still
                    // running half a second later, so a paused kill switch terminates nothing.
                    await grpc.PauseKillSwitch();
                    container.Resolve<KillSwitchSettingsManager>().TerminateAppsIfEnabled();
                    Assert.False(process.WaitForExit(500));
                }

                // The restarted container reads the list back from the file, while the pause does
                // not carry over: here the same terminate call does end the process.
                using (var restarted = ServiceContainerBuilder.Build())
                {
                    var apps = restarted.Resolve<ISettingsManager>().GetKillSwitchSettings().Apps;
                    // The expected list is in the order given, without the uppercased duplicate,
                    // and keeps each entry's path, name, arguments and AppType.
                    Assert.Equal(new[] { (exe, "sleeper", "60", AppType.Regular), (other, "other", "-x", AppType.Service) },
                        apps.Select(a => (a.Path, a.Name, a.StartupArgs, a.AppType)));
                    restarted.Resolve<KillSwitchSettingsManager>().TerminateAppsIfEnabled();
                    Assert.True(process.WaitForExit(5000));
                }
            }
            finally
            {
                // Kills the process only if the kill switch did not, so a failed assertion does
                // not leave a 60-second sleeper behind.
                if (!process.HasExited)
                {
                    process.Kill();
                }

                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task InternetKillSwitchFullModeDrivesTheDriverUntilPausedOrLite()
        {
            using (var container = ServiceContainerBuilder.Build())
            {
                var grpc = container.Resolve<ISettingsGrpc>();
                var driver = container.Resolve<PacketDivertManager>();
                // The same settings are sent twice, to check that a repeated call adds nothing to
                // the rule or to the saved list.
                var full = new InternetKillSwitchSettingsProxy { Enabled = true, FullMode = true, WhitelistApps = { "/opt/app" } };
                await grpc.SetInternetKillSwitch(full);
                await grpc.SetInternetKillSwitch(full);

                // The active rule is read from the driver by its name, as text that lists the apps
                // allowed through.
                var rule = driver.ActiveRules["InternetKillSwitch"];
                // The rule lets through the service's own executable and the OpenVPN executable as
                // well as the app the caller named.
                Assert.All(new[] { "/opt/app", AppConfig.OpenVpnExecutablePath, AppConfig.LorbeRelServiceExecutablePath },
                    app => Assert.Contains(app, rule));
                // The saved list holds 3 entries: "/opt/app" plus the two executables. The second
                // identical call did not add them again.
                Assert.Equal(3, container.Resolve<ISettingsManager>().GetInternetKillSwitchSettings().WhitelistApps.Count);

                // Pausing and unpausing switch the driver rule off and on without changing the
                // saved settings.
                await grpc.PauseInternetKillSwitch();
                Assert.False(driver.IsInternetKillSwitchEnabled());
                await grpc.UnpauseInternetKillSwitch();
                Assert.True(driver.IsInternetKillSwitchEnabled());
            }

            using (var restarted = ServiceContainerBuilder.Build())
            {
                var driver = restarted.Resolve<PacketDivertManager>();
                // Only the OnAfterInit startup hook puts the saved full-mode rule back into the
                // driver of the restarted container.
                await restarted.Resolve<InternetKillSwitchSettingsManager>().OnAfterInit();
                Assert.True(driver.IsInternetKillSwitchEnabled());

                // With FullMode false, the driver rule is removed at once even though Enabled
                // stays true, and the false value is saved.
                await restarted.Resolve<ISettingsGrpc>().SetInternetKillSwitch(
                    new InternetKillSwitchSettingsProxy { Enabled = true, FullMode = false });
                Assert.False(driver.IsInternetKillSwitchEnabled());
                Assert.False(restarted.Resolve<ISettingsManager>().GetInternetKillSwitchSettings().FullMode);
            }
        }

        [Fact]
        public async Task InternetKillSwitchFirstEnabledOnDisconnectDoesNotAllowIncomingConnections()
        {
            // GetTempFileName creates an empty file that serves as the connection's config path;
            // the finally block deletes it.
            var config = Path.GetTempFileName();
            try
            {
                using var container = ServiceContainerBuilder.Build();
                var grpc = container.Resolve<ISettingsGrpc>();
                var engine = container.Resolve<IVpnConnectionManager>();
                // Incoming connections are allowed before the kill switch is turned on, so the
                // assertion below shows that this setting is not carried into the rule.
                await grpc.SetAllowIncomingConnection(true);
                await grpc.SetInternetKillSwitch(new InternetKillSwitchSettingsProxy { Enabled = true, FullMode = true });
                await container.Resolve<InternetKillSwitchSettingsManager>().OnAfterInit();

                // Connect, then pause, then disconnect: the rule checked afterwards is the one the
                // kill switch builds when it first turns on at disconnect, and it reads "allow
                // incoming: False".
                await engine.Connect(new VpnConnection(config, "u", "p", "OpenVpn"));
                await grpc.PauseInternetKillSwitch();
                await engine.Disconnect();

                Assert.Contains("allow incoming: False", container.Resolve<PacketDivertManager>().ActiveRules["InternetKillSwitch"]);
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Fact]
        public async Task LocalNetworkBlockLeftOnByAnEarlierRunIsLiftedWhenTurnedOff()
        {
            using var container = ServiceContainerBuilder.Build();
            var driver = container.Resolve<PacketDivertManager>();
            var grpc = container.Resolve<ISettingsGrpc>();
            // The block that an earlier run of the service left in the driver.
            driver.LocalNetworkBlockEnable();

            // True then false: the false call lifts the block even though it was in place before
            // this container turned it on.
            await grpc.SetLocalNetworkBlock(true);
            await grpc.SetLocalNetworkBlock(false);
            Assert.False(driver.IsLocalNetworkBlockEnabled());
        }

        [Fact]
        public async Task LocalNetworkBlockIsSavedAndAppliedAgainAtTheNextStart()
        {
            using (var container = ServiceContainerBuilder.Build())
            {
                await container.Resolve<ISettingsGrpc>().SetLocalNetworkBlock(true);
                Assert.True(container.Resolve<PacketDivertManager>().IsLocalNetworkBlockEnabled());
            }

            using (var restarted = ServiceContainerBuilder.Build())
            {
                var driver = restarted.Resolve<PacketDivertManager>();
                // A new container does not switch the block on by itself; only its startup hook
                // applies the saved value.
                Assert.False(driver.IsLocalNetworkBlockEnabled());
                // Of all registered startup hooks, only the local-network-block ones are run, so
                // no other feature's start-up work takes part in this test.
                foreach (var hook in restarted.Resolve<IEnumerable<IAfterInit>>().OfType<LocalNetworkBlockSettingsManager>())
                {
                    await hook.OnAfterInit();
                }

                Assert.True(driver.IsLocalNetworkBlockEnabled());
                await restarted.Resolve<ISettingsGrpc>().SetLocalNetworkBlock(false);
                Assert.False(driver.IsLocalNetworkBlockEnabled());
                // Turning the block off both lifts it in the driver and saves false.
                Assert.False(restarted.Resolve<ISettingsManager>().GetLocalNetworkBlockSettings());
            }
        }

        [Fact]
        public async Task PlainSettingsAreSavedAndReadBack()
        {
            using (var container = ServiceContainerBuilder.Build())
            {
                var grpc = container.Resolve<ISettingsGrpc>();
                var settings = container.Resolve<ISettingsManager>();
                // Counts AllowIncomingConnectionChanged events. It must end at 1, so setting the
                // device id or the anonymous-data flag does not raise it.
                var raised = 0;
                settings.AllowIncomingConnectionChanged += (_, _) => raised++;
                await grpc.SetDeviceId("device-42");
                await grpc.SetCanSendAnonymousData(false);
                await grpc.SetAllowIncomingConnection(true);
                Assert.Equal(1, raised);
                Assert.Equal("device-42", settings.GetDeviceId());
            }

            // The restarted container reads both flags back from the file. The device id is
            // checked only in the first container.
            using var restarted = ServiceContainerBuilder.Build();
            var reloaded = restarted.Resolve<ISettingsManager>();
            Assert.False(reloaded.GetCanSendAnonymousData());
            Assert.True(reloaded.GetAllowIncomingConnection());
        }

        [Fact]
        public async Task UpdateChannelIsSavedAndHandedToEveryFeatureConfig()
        {
            // A unique channel name gives the cache folder below a path no other run uses.
            var channel = "test-" + Guid.NewGuid().ToString("N");
            // Feature configs for a channel are looked up in this per-channel folder under the
            // common application data folder.
            var cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "FeatureConfigs", channel);
            Directory.CreateDirectory(cache);
            try
            {
                // Each cached JSON file carries a "probe" value equal to its own name, so the
                // value read back shows which file each config loaded.
                foreach (var name in new[] { "LorbeRelService", Consts.MeshnetConfigName, "SharedConfig" })
                {
                    File.WriteAllText(Path.Combine(cache, name + ".json"), "{\"probe\":\"" + name + "\"}");
                }

                using (var container = ServiceContainerBuilder.Build())
                {
                    await container.Resolve<ISettingsGrpc>().SetUpdateChannel(channel);
                    var configs = container.Resolve<IEnumerable<IFeatureConfig>>();
                    // Every registered IFeatureConfig reads "probe". Sorting both sides makes the
                    // check independent of resolution order, and it expects exactly these three
                    // configs.
                    var probes = await Task.WhenAll(configs.Select(c => c.GetValue("probe", "")));
                    Assert.Equal(new[] { "LorbeRelService", "SharedConfig", Consts.MeshnetConfigName }.Order(), probes.Order());
                }

                using var restarted = ServiceContainerBuilder.Build();
                Assert.Equal(channel, restarted.Resolve<ISettingsManager>().GetUpdateChannel());
                // After a restart, the saved channel is reported both by the settings manager and
                // by IStaticAppSettings.
                Assert.Equal(channel, restarted.Resolve<IStaticAppSettings>().ChannelName());
            }
            finally
            {
                Directory.Delete(cache, true);
            }
        }

        [Fact]
        public async Task StopServiceAndStartTypeActOnTheServiceManager()
        {
            // A unique service name keeps this record apart from any other service known to the
            // service manager state.
            var name = "LorbeRelTest" + Guid.NewGuid().ToString("N");
            // Registered as automatic and running, so both changes below can be seen in the
            // record.
            ServiceManagerState.Install(name, "Test service", "/opt/test/svc", ServiceStartMode.Automatic);
            ServiceManagerState.SetStatus(name, ServiceControllerStatus.Running);
            try
            {
                using var container = ServiceContainerBuilder.Build();
                var grpc = container.Resolve<ISettingsGrpc>();
                await grpc.StopService(name);
                // false asks for manual start; the call returns true when the service exists, and
                // the record shows Stopped and Manual.
                Assert.True(await grpc.ChangeServiceStartType(name, false));
                var record = ServiceManagerState.Get(name);
                Assert.Equal(ServiceControllerStatus.Stopped, record.Status);
                Assert.Equal(ServiceStartMode.Manual, record.StartType);

                // For a name that does not exist, StopService throws InvalidOperationException,
                // while ChangeServiceStartType returns false.
                await Assert.ThrowsAsync<InvalidOperationException>(() => grpc.StopService(name + "-missing"));
                Assert.False(await grpc.ChangeServiceStartType(name + "-missing", true));
            }
            finally
            {
                ServiceManagerState.Uninstall(name);
            }
        }

        [Theory]
        [InlineData("not xml at all")]
        [InlineData("<configuration><configSections><section name=\"serviceSettings\" type=\"LorbeRel.Service.Settings.Storage.Configuration.ServiceConfigurationSection, LorbeRel.Service\" /></configSections><serviceSettings isKillSwitchEnabled=\"maybe\" isInternetKillSwitchEnabled=\"false\" isLocalNetworkBlockEnabled=\"true\" canSendAnonymousData=\"false\" /></configuration>")]
        public async Task UnreadableSettingsFileFallsBackToDefaults(string content)
        {
            // Written before the container is built so its first read meets the bad content.
            // Dispose puts the real file back.
            File.WriteAllText(_settingsFile, content);
            using (var container = ServiceContainerBuilder.Build())
            {
                container.Resolve<IStaticAppSettings>();
                var settings = container.Resolve<ISettingsManager>();
                // All values fall back to the defaults, with the kill switch and the block off and
                // anonymous data on. Attributes of the second case that read cleanly ("true",
                // "false") are not kept either.
                Assert.False(settings.GetKillSwitchSettings().IsEnabled);
                Assert.False(settings.GetLocalNetworkBlockSettings());
                Assert.True(settings.GetCanSendAnonymousData());
                // Saving a value rewrites the file, and the restarted container reads it back, so
                // the unreadable content is replaced by valid settings.
                await container.Resolve<ISettingsGrpc>().SetLocalNetworkBlock(true);
            }

            using var restarted = ServiceContainerBuilder.Build();
            Assert.True(restarted.Resolve<ISettingsManager>().GetLocalNetworkBlockSettings());
        }

        [Fact]
        public async Task InternetKillSwitchTakesTheFirewallWhenPacketDivertFails()
        {
            using var container = ServiceContainerBuilder.Build();
            var firewall = container.Resolve<INativeFirewall>();
            var driver = FailingPacketDivert.Create();
            // Built by hand so that the failing driver, and not the container's one, is used while
            // the other services still come from the container.
            var manager = new InternetKillSwitchManager(firewall, (IPacketDivertManager)driver, container.Resolve<ICrashReporting>(),
                container.Resolve<ISettingsManager>(), container.Resolve<IDerpServersRepository>());

            var apps = new[] { "/opt/app" };
            // The driver throws, yet the internet ends up blocked in the native firewall.
            await manager.DisableInternet(apps, "tun0", false);
            Assert.False(firewall.IsInternetEnabled());
            manager.EnableInternet();
            Assert.True(firewall.IsInternetEnabled());

            // Driver calls are counted before a second disable.
            var callsBefore = driver.Calls;
            await manager.DisableInternet(apps, "tun0", false);
            Assert.False(firewall.IsInternetEnabled());
            // The count is unchanged, so after the first failure the manager goes straight to the
            // firewall without trying the driver again.
            Assert.Equal(callsBefore, driver.Calls);
        }

        [Fact]
        public async Task LocalNetworkBlockTakesTheFirewallWhenPacketDivertFails()
        {
            using var container = ServiceContainerBuilder.Build();
            var firewall = container.Resolve<INativeFirewall>();
            // The same fallback for the local network block: the failing driver is passed in and
            // the firewall carries the block and the unblock.
            var blocker = new LocalNetworkBlocker(firewall, (IPacketDivertManager)FailingPacketDivert.Create(), container.Resolve<ICrashReporting>());

            await blocker.Block();
            Assert.False(firewall.IsLocalNetworkEnabled());
            await blocker.Unblock();
            Assert.True(firewall.IsLocalNetworkEnabled());
        }

        // The packet-divert driver cannot be loaded: every call fails.
        public class FailingPacketDivert : DispatchProxy
        {
            /// <summary>
            /// Counts every call made through the proxy, including property accesses, since each
            /// one reaches Invoke.
            /// </summary>
            public int Calls { get; private set; }

            /// <summary>
            /// DispatchProxy.Create returns the generated IPacketDivertManager type, which derives
            /// from this class, so the cast gives access to Calls.
            /// </summary>
            public static FailingPacketDivert Create() => (FailingPacketDivert)Create<IPacketDivertManager, FailingPacketDivert>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Counts the call before throwing, so a call that fails still shows in Calls.
                Calls++;
                throw new NDivertException($"{targetMethod.Name}: driver not loaded");
            }
        }
    }
}
