/*
 * Transfer object describing an application by path, name, startup arguments and type.
 */
using LorbeRel.Core.Models.Settings;

namespace LorbeRel.ServiceProxy.Settings
{
    public class AppInfoProxy
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public string StartupArgs { get; set; }

        public AppType AppType { get; set; }
    }
}
