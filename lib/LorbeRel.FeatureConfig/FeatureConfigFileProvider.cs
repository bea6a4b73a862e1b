/*
 * Lets the feature config library fetch its files by relative path: each request goes to the
 * FileDownloader, which resolves it against the current API base URL and returns the body as text.
 */
using System.Threading.Tasks;
using FeatureConfig.Abstractions;
using LorbeRel.Infrastructure.Downloads;

namespace LorbeRel.FeatureConfig
{
    public class FeatureConfigFileProvider : IFileProvider
    {
        private readonly FileDownloader _fileDownloader;

        public FeatureConfigFileProvider(FileDownloader fileDownloader)
        {
            _fileDownloader = fileDownloader;
        }

        public Task<string> GetFileAsync(string relativePath)
        {
            return _fileDownloader.GetFileContentAsync(relativePath);
        }
    }
}
