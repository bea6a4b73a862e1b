// Stand-in for the OS helpers' process descriptor used by the process terminator (name first).
namespace Liberation.OS.Processing
{
    public enum AppType
    {
        Regular,
        Service
    }

    public class AppInfo
    {
        public AppInfo(string name, string path, string startupArgs, AppType appType)
        {
            Name = name;
            Path = path;
            StartupArgs = startupArgs;
            AppType = appType;
        }

        public string Name { get; }

        public string Path { get; }

        public string StartupArgs { get; }

        public AppType AppType { get; }
    }
}
