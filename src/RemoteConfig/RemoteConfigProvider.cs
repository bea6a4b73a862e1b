/*
 * Downloads the remote settings file from the location in ConstResources and parses it as a JSON
 * object of string keys to string values, wrapped in a ConfigResponse.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LorbeRel.Infrastructure.Downloads;
using LorbeRel.Resources.Properties;
using Newtonsoft.Json;

namespace LorbeRel.Service.RemoteConfig
{
    public class RemoteConfigProvider : IRemoteConfigProvider
    {
        private readonly FileDownloader _fileDownload;
        private readonly string _remoteConfigLocation;

        public RemoteConfigProvider(FileDownloader fileDownload)
        {
            _fileDownload = fileDownload;
            _remoteConfigLocation = ConstResources.RemoteSettingsLocation;
        }

        public async Task<ConfigResponse> GetRemoteConfigAsync()
        {
            var responseBody = await _fileDownload.GetFileContentAsync(_remoteConfigLocation);
            // A body of JSON null yields a null Configuration, which CdnBasedConfigManager rejects
            // as empty.
            var response = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseBody);

            return new ConfigResponse { Configuration = response };
        }
    }
}
