/*
 * Downloads the template for a protocol's transport on every call, from a relative location that
 * the file downloader resolves.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Infrastructure.Downloads;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;

namespace LorbeRel.Service.Vpn.ConfigTemplate
{
    public class RemoteOpenVpnConfigTemplate : IOpenVpnConfigTemplate
    {
        private readonly FileDownloader _fileDownloader;
        private readonly string _location;

        public RemoteOpenVpnConfigTemplate(FileDownloader fileDownloader, VpnProtocol protocol)
        {
            _fileDownloader = fileDownloader;
            // Tcp gives configs/templates/ovpn/tcp.xslt, and any non-TCP protocol gives udp.xslt.
            _location = $"configs/templates/ovpn/{TemplateCacheKeyByVpnProtocol.TemplateName(protocol)}.xslt";
        }

        public Task<string> Read() => _fileDownloader.GetFileContentAsync(_location);
    }
}
