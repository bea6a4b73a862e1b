using LorbeRel.Core.Models.Settings;

namespace LorbeRel.Service.Settings.Models
{
    /// <summary>
    /// The string properties start as string.Empty rather than null, and AppType starts at its enum
    /// default.
    /// </summary>
    public class AppInfo
    {
        /// <summary>Gets or sets full path to executable file.</summary>
        public string Path { get; set; } = string.Empty;

        /// <summary>Gets or sets application type.</summary>
        public AppType AppType { get; set; }

        /// <summary>Gets or sets executable name.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>Gets or sets executable startup arguments.</summary>
        public string StartupArgs { get; set; } = string.Empty;
    }
}
