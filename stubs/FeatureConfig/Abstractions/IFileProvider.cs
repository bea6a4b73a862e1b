// Stand-in for the feature config library: source of remote config files (path relative to the download base URL).
using System.Threading.Tasks;

namespace FeatureConfig.Abstractions
{
    public interface IFileProvider
    {
        Task<string> GetFileAsync(string relativePath);
    }
}
