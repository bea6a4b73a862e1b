/*
 * Builds an OpenVPN configuration file for a connection and returns the file's path. Build maps
 * the connection's protocol, then first tries a template pipeline whose template comes from a
 * download through _fileDownloader, layered with file and cache wrappers. If that attempt throws
 * LorbeRelCoreException, it builds a second pipeline whose template comes from a path chosen from
 * the protocol and _assembliesCacheProvider. In both pipelines OpenVpnTemplatedConfig merges the
 * template with the XML from OpenVpnXmlConfig, and TempOpenVpnConfig writes the result to disk.
 * _tempOpenVpnConfig is replaced by each attempt, so it refers to whichever pipeline ran last.
 */
using System.IO;
using System.Threading.Tasks;
using LorbeRel.Core.Common;
using LorbeRel.Core.Errors;
using LorbeRel.Infrastructure.Downloads;
using LorbeRel.Resources.Properties;
using LorbeRel.Service.Vpn.ConfigTemplate;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;
using LorbeRel.Service.VpnService;
using Liberation.Configuration;
using Melranex.Logging;
using LorbeRel.Core.Interfaces.Vpn;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Core.Vpn;

namespace LorbeRel.Service.Vpn.Configs
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class OpenVpnConfig : IVpnConfig
    {
        /// <summary>
        /// Logs only the failure of the download-based attempt before the fallback runs.
        /// </summary>
        private readonly Melranex.Logging.Abstractions.ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly Cache _cache;
        private readonly FileDownloader _fileDownloader;
        private readonly ISandboxAssembliesCacheProvider _assembliesCacheProvider;
        private readonly ProxyContractsMapper _mapper;
        /// <summary>
        /// Replaced by each Create method. After a fallback it holds the bundled-template pipeline,
        /// not the failed remote one.
        /// </summary>
        private TempOpenVpnConfig _tempOpenVpnConfig;

        public string AdapterDescription => Consts.OpenVpnAdapterDescription;

        /// <summary>
        /// Reading this property always throws NotImplementedException for OpenVPN. Only
        /// AdapterDescription carries an adapter value for this technology.
        /// </summary>
        public string AdapterName => throw new System.NotImplementedException(Exceptions.AdapterNameNotUsedWithOpenVpn);
        public VpnTechnology VpnTechnology => VpnTechnology.OpenVpn;

        /// <summary>
        /// The download-based path uses _fileDownloader and _cache. The fallback uses _cache and
        /// _assembliesCacheProvider. _mapper converts the connection's proxy protocol.
        /// </summary>
        public OpenVpnConfig(
            FileDownloader fileDownloader,
            Cache cache,
            ProxyContractsMapper mapper,
            ISandboxAssembliesCacheProvider assembliesCacheProvider)
        {
            _fileDownloader = fileDownloader;
            _cache = cache;
            _mapper = mapper;
            _assembliesCacheProvider = assembliesCacheProvider;
        }

        /// <summary>
        /// Tries the server-supplied template first and falls back to the bundled template only
        /// when that attempt raises a LorbeRelCoreException; other exception types propagate to the
        /// caller.
        /// </summary>
        public async Task<string> Build(VpnConnectionProxy connection, MeshnetState meshnetState = MeshnetState.Disconnected)
        {
            string serverIp = connection.ServerIp;
            // The proxy protocol is converted once through AutoMapper. Both attempts and the XML
            // technology identifier use this mapped value.
            VpnProtocol protocol = _mapper.Map(connection.VpnProtocol);
            string hostName = connection.ServerDomain;

            try
            {
                return await CreateRemoteOpenVpnConfig(serverIp, protocol, hostName);
            }
            catch (LorbeRelCoreException e)
            {
                // The whole exception is logged. The retry uses the same IP, protocol and host
                // name.
                _log.Warn($"Failed to create remote OpenVPN config {e}");

                // This call is outside any try, so an exception from the bundled-template attempt
                // propagates out of Build.
                return await CreateOpenVpnConfig(serverIp, protocol, hostName);
            }
        }

        private async Task<string> CreateRemoteOpenVpnConfig(string ipAddress, VpnProtocol protocol, string hostName)
        {
            // OpenVpnXmlConfig supplies the data document. The XSLT comes from
            // RemoteOpenVpnConfigTemplate, wrapped in FileBackedOpenVpnConfigTemplate and then
            // FileBackedCachedOpenVpnConfigTemplate, whose _cache entry is keyed by a
            // TemplateCacheKeyByVpnProtocol built from the protocol.
            _tempOpenVpnConfig = new TempOpenVpnConfig(new OpenVpnTemplatedConfig(
                new OpenVpnXmlConfig(ipAddress, protocol, hostName),
                new FileBackedCachedOpenVpnConfigTemplate(
                    _cache,
                    new FileBackedOpenVpnConfigTemplate(
                        protocol,
                        new RemoteOpenVpnConfigTemplate(_fileDownloader, protocol)
                    ),
                    new TemplateCacheKeyByVpnProtocol(protocol)
                )
            ));

            // The returned string is the path of the written file, not the configuration text.
            return await _tempOpenVpnConfig.Create();
        }

        private async Task<string> CreateOpenVpnConfig(string ipAddress, VpnProtocol protocol, string hostName)
        {
            // In the fallback, DefaultOpenVpnConfigTemplate reads from a path that
            // TemplateFallbackPathByVpnProtocol derives from the protocol and the assemblies cache
            // provider. CachedOpenVpnConfigTemplate wraps it with _cache, and no explicit key
            // object is passed.
            _tempOpenVpnConfig = new TempOpenVpnConfig(new OpenVpnTemplatedConfig(
                new OpenVpnXmlConfig(ipAddress, protocol, hostName),
                new CachedOpenVpnConfigTemplate(
                    _cache,
                    new DefaultOpenVpnConfigTemplate(
                        new TemplateFallbackPathByVpnProtocol(
                            protocol,
                            _assembliesCacheProvider
                        )
                    )
                )
            ));

            return await _tempOpenVpnConfig.Create();
        }
    }
}
