/*
 * Wraps another template source with a last-good copy on disk under the common application data
 * folder. A template that reads and compiles as XSLT is saved there and returned. Any failure
 * falls back to the saved copy, or throws when no copy exists.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Service.Vpn.ConfigTemplate.Common;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Service.Vpn.ConfigTemplate
{
    public class FileBackedOpenVpnConfigTemplate : IOpenVpnConfigTemplate
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IOpenVpnConfigTemplate _origin;
        private readonly string _path;

        public FileBackedOpenVpnConfigTemplate(VpnProtocol protocol, IOpenVpnConfigTemplate origin)
        {
            _origin = origin;
            // For example, a TCP protocol gives <common app
            // data>/LorbeRel/configs/templates/tcp.xslt, and any other protocol gives udp.xslt.
            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel",
                "configs", "templates", $"{TemplateCacheKeyByVpnProtocol.TemplateName(protocol)}.xslt");
        }

        public async Task<string> Read()
        {
            string template;

            try
            {
                template = await _origin.Read();
                // Only a template that compiles replaces the last good copy.
                using var reader = XmlReader.Create(new StringReader(template));
                new XslCompiledTransform().Load(reader);
            }
            catch (Exception e)
            {
                if (!File.Exists(_path))
                {
                    // The original exception is kept as the inner exception.
                    throw new LorbeRelCoreException($"No OpenVPN template available at {_path}", e);
                }

                _log.Warn($"Failed to get the OpenVPN template, using the copy in {_path}: {e.Message}");
                return await File.ReadAllTextAsync(_path);
            }

            // Reached only on success, and a failure to write here is not caught, so it reaches
            // the caller.
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            await File.WriteAllTextAsync(_path, template);

            return template;
        }
    }
}
