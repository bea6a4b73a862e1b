/*
 * Builds a MelranexLynx tunnel config for a connection. It fetches the connection's credentials,
 * renders the text with the config provider, writes it to a fixed file and returns that file's
 * path. Each build overwrites the file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorbeRel.Core.Common;
using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Core.Vpn;

namespace LorbeRel.Service.Vpn.Configs
{
    public class MelranexLynxConfig : IVpnConfig
    {
        private readonly VpnCredentialsProvider _credentialsProvider;
        private readonly MelranexLynxConfigProvider _configProvider;

        public MelranexLynxConfig(VpnCredentialsProvider credentialsProvider, MelranexLynxConfigProvider configProvider)
        {
            _credentialsProvider = credentialsProvider;
            _configProvider = configProvider;
        }

        /// <summary>
        /// Description and name are the same adapter constant.
        /// </summary>
        public string AdapterDescription => Consts.NordlynxAdapterName;

        public string AdapterName => Consts.NordlynxAdapterName;

        public VpnTechnology VpnTechnology => VpnTechnology.MelranexLynx;

        public async Task<string> Build(VpnConnectionProxy connection, MeshnetState meshnetState = MeshnetState.Disconnected)
        {
            var content = _configProvider.Create(connection, _credentialsProvider.GetVpnCredentials(connection));

            // The folder is created if missing, so the first build on a machine works; the file
            // ends up at <common app data>/LorbeRel/configs/melranexlynx-config.
            var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "configs");
            Directory.CreateDirectory(folderPath);
            var location = Path.Combine(folderPath, "melranexlynx-config");
            await File.WriteAllTextAsync(location, content);

            return location;
        }
    }
}
