/*
 * Writes the text read from an IOpenVpnConfig to a fixed file under the common application data
 * folder and returns that file's path. Every call targets the same LorbeRel\configs\openvpn-config
 * file, replacing its previous content. Only IOException raised while creating the folder or
 * writing the file is wrapped as LorbeRelServiceException; errors from reading the config pass
 * through unchanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorbeRel.Service.Application;
using LorbeRel.Resources.Properties;

namespace LorbeRel.Service.Vpn.Configs
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class TempOpenVpnConfig
    {
        private readonly IOpenVpnConfig _config;

        public TempOpenVpnConfig(IOpenVpnConfig config)
        {
            _config = config;
        }

        public async Task<string> Create()
        {
            // This runs outside the try, so exceptions from Read, such as the
            // LorbeRelCoreException OpenVpnConfig uses to choose the fallback, keep their type.
            var content = await _config.Read();

            try
            {
                var location = GetConfigFilePath();
                // File.CreateText truncates an existing file. The using block flushes and closes
                // the writer before the path is returned.
                using (StreamWriter fileWriter = File.CreateText(location))
                {
                    await fileWriter.WriteAsync(content);
                }

                return location;
            }
            catch (IOException e)
            {
                // UnauthorizedAccessException is not an IOException, so access failures are not
                // wrapped here.
                throw new LorbeRelServiceException(Exceptions.FailedToWriteOpenVpnConfigurationFileToDisk, e);
            }
        }

        private static string GetConfigFilePath()
        {
            var folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "configs");

            // The folder is created on first use. Later calls find it and skip creation.
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            return Path.Combine(folderPath, "openvpn-config");
        }
    }
}
