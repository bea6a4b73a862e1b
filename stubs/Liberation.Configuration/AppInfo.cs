// Stand-in for the split-tunnel driver's app descriptor (path first).
using Liberation.PacketDivert.Models;

namespace Liberation.Configuration
{
    public class AppInfo
    {
        public AppInfo(string path, string name, string startupArgs, AppType appType)
        {
            Path = path;
            Name = name;
            StartupArgs = startupArgs;
            AppType = appType;
        }

        public string Path { get; }

        public string Name { get; }

        public string StartupArgs { get; }

        public AppType AppType { get; }

        public override string ToString() => $"{Name} ({AppType}) {Path} {StartupArgs}";
    }
}
