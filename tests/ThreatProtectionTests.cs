/*
 * Drives the threat-protection gRPC services through a container built for each test instance. It
 * works on the service records and the registry state that the tests read and change through
 * ServiceManagerState and StandInState. The records for the threat-protection service and for
 * WinDivert, and the WinDivert registry key, are snapshotted as fields when the instance is built
 * and put back in Dispose. The WFP tests check the packet-divert rule through the container's
 * IPacketDivertManager, or through a proxy whose rule enable throws. The WinDivert tests register
 * a driver record and check how its image path decides the reported type.
 */
using System.Reflection;
using System.ServiceProcess;
using Autofac;
using Liberation.PacketDivert;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.FeatureConfig;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.Service.Configuration;
using LorbeRel.Service.ThreatProtection;
using LorbeRel.ServiceProxy.ThreatProtection;
using Melranex.Communication.Ipc.AutoFac;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorbeRel.Service.Tests
{
    public class ThreatProtectionTests : IDisposable
    {
        private const string TpService = "dravirel-threatprotection-service";
        private const string WinDivertKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\WinDivert";

        /// <summary>
        /// Kept so Dispose can delete a services file that only this test created, once no records
        /// remain in it.
        /// </summary>
        private readonly bool _hadServicesFile = File.Exists(ServiceManagerState.FilePath);
        private readonly ServiceRecord _savedTp = ServiceManagerState.Get(TpService);
        private readonly ServiceRecord _savedWinDivert = ServiceManagerState.Get("WinDivert");
        /// <summary>
        /// May be null when the key is absent; SetRegistryKey with null then removes whatever key
        /// the test wrote.
        /// </summary>
        private readonly JToken _savedWinDivertKey = StandInState.ReadRegistry()[WinDivertKey];
        private readonly MelranexContainer _container = ServiceContainerBuilder.Build();

        public void Dispose()
        {
            // The container is disposed before the state is put back, so it cannot change the
            // records after they are restored.
            _container.Dispose();
            StandInState.RestoreService(TpService, _savedTp);
            StandInState.RestoreService("WinDivert", _savedWinDivert);
            StandInState.SetRegistryKey(WinDivertKey, _savedWinDivertKey);
            if (!_hadServicesFile && ServiceManagerState.GetAll().Count == 0)
            {
                File.Delete(ServiceManagerState.FilePath);
            }
        }

        [Fact]
        public async Task StartRunsAnInstalledService()
        {
            // Installed as manual and not running; start only sets it running and keeps its path,
            // so nothing is reinstalled.
            ServiceManagerState.Install(TpService, TpService, "/opt/tp/service", ServiceStartMode.Manual);

            await _container.Resolve<IThreatProtectionGrpc>().StartThreatProtectionService();

            var record = ServiceManagerState.Get(TpService);
            Assert.Equal(ServiceControllerStatus.Running, record.Status);
            Assert.Equal("/opt/tp/service", record.Path);
        }

        [Fact]
        public async Task StartInstallsAMissingServiceFromTheAppPathAndStartsIt()
        {
            // Removed first so the start call meets no record of the service.
            ServiceManagerState.Uninstall(TpService);

            await _container.Resolve<IThreatProtectionGrpc>().StartThreatProtectionService();

            var record = ServiceManagerState.Get(TpService);
            Assert.NotNull(record);
            // A missing service is installed with the app path in quotes, set to start
            // automatically, and started.
            Assert.Equal("\"" + ThreatProtectionConfig.GetThreatProtectionAppPath() + "\"", record.Path);
            Assert.Equal(ServiceStartMode.Automatic, record.StartType);
            Assert.Equal(ServiceControllerStatus.Running, record.Status);
        }

        [Fact]
        public async Task StopStopsTheServiceAndInstallsNothingWhenItIsMissing()
        {
            var grpc = _container.Resolve<IThreatProtectionGrpc>();
            ServiceManagerState.Install(TpService, TpService, "/opt/tp/service", ServiceStartMode.Automatic);
            ServiceManagerState.SetStatus(TpService, ServiceControllerStatus.Running);

            // Stopping a running service leaves it installed with status Stopped.
            await grpc.StopThreatProtectionService();
            Assert.Equal(ServiceControllerStatus.Stopped, ServiceManagerState.Get(TpService).Status);

            ServiceManagerState.Uninstall(TpService);
            // Stopping a service that is not there returns without installing it.
            await grpc.StopThreatProtectionService();
            Assert.Null(ServiceManagerState.Get(TpService));
        }

        [Fact]
        public async Task WfpRuleEnablesTwiceAndDisables()
        {
            var grpc = _container.Resolve<IThreatProtectionWFPGrpc>();
            var packetDivert = _container.Resolve<IPacketDivertManager>();

            // Enabling twice returns true both times, and the rule stays on.
            Assert.True(await grpc.EnableThreatProtectionWFPRule());
            Assert.True(await grpc.EnableThreatProtectionWFPRule());
            Assert.True(packetDivert.IsThreatProtectionFirewallWhitelistRuleEnabled());

            // Disabling twice does not throw, and the rule is off afterwards.
            await grpc.DisableThreatProtectionWFPRule();
            await grpc.DisableThreatProtectionWFPRule();
            Assert.False(packetDivert.IsThreatProtectionFirewallWhitelistRuleEnabled());
        }

        [Fact]
        public async Task WfpRuleFailureAnswersFalseWithoutThrowing()
        {
            // Only the rule enable of this proxy throws; the enable call then answers false
            // instead of passing the exception on.
            var control = new ThreatProtectionWFPControl(DispatchProxy.Create<IPacketDivertManager, FailingPacketDivert>(),
                _container.Resolve<ICrashReporting>(), _container.Resolve<ILorbeRelServiceFeatureConfig>());

            Assert.False(await new ThreatProtectionWFPGrpc(control).EnableThreatProtectionWFPRule());
        }

        [Fact]
        public async Task DetectsNoWinDivertWhenNoneIsInstalled()
        {
            ServiceManagerState.Uninstall("WinDivert");
            var grpc = _container.Resolve<IThreatProtectionWinDivertGrpc>();

            // With no WinDivert record, detection gives None and the installed-driver info is
            // empty.
            Assert.Equal(WinDivertType.None, await grpc.DetectWinDivert());
            Assert.True((await grpc.GetInstalledWinDivert()).IsEmpty);
        }

        [Theory]
        [InlineData(true, WinDivertType.Melranex)]
        [InlineData(false, WinDivertType.Other)]
        public async Task DetectsWinDivertByWhereItsImageLies(bool underProductFolder, WinDivertType expected)
        {
            var grpc = _container.Resolve<IThreatProtectionWinDivertGrpc>();
            // The install directory reported over gRPC is the test's base directory, which is
            // where the "under the product folder" image path is placed.
            var productFolder = await grpc.GetInstallDirectory();
            Assert.Equal(AppContext.BaseDirectory, productFolder);
            // "Elsewhere" is a sibling folder whose name starts with the product folder's name.
            var imagePath = underProductFolder
                ? @"\??\" + Path.Combine(productFolder, "WinDivert64.sys")
                : Path.TrimEndingDirectorySeparator(productFolder) + "-other" + Path.DirectorySeparatorChar + "WinDivert64.sys";
            // The same image path goes into both the service record and the registry key, so
            // detection gets the same answer from either source.
            ServiceManagerState.Install("WinDivert", "WinDivert", imagePath, ServiceStartMode.Manual);
            StandInState.SetRegistryKey(WinDivertKey, new JObject { ["ImagePath"] = imagePath });

            // The "\??\" prefixed path inside the folder gives the InlineData's first type, and
            // the sibling folder whose name has the folder's name as its prefix gives Other.
            Assert.Equal(expected, await grpc.DetectWinDivert());
            var installed = await grpc.GetInstalledWinDivert();
            Assert.Equal("WinDivert", installed.ServiceName);
            // The installed info returns the image path exactly as registered, prefix included.
            Assert.Equal(imagePath, installed.ImagePath);
        }

        // Packet-divert driver whose rule enable fails; every other call answers with its default.
        public class FailingPacketDivert : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == nameof(IPacketDivertManager.ThreatProtectionFirewallWhitelistRuleEnable))
                {
                    throw new InvalidOperationException("driver refused the rule");
                }

                // Value-type results come back as their defaults, for example false for a bool.
                // Void and reference-type results give null.
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}
