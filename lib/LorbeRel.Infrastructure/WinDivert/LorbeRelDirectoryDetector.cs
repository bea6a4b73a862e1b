using System;

namespace LorbeRel.Infrastructure.WinDivert
{
    // The product's folder is the one the service runs from.
    public class LorbeRelDirectoryDetector : ILorbeRelDirectoryDetector
    {
        public string GetInstallDirectory()
        {
            return AppContext.BaseDirectory;
        }
    }
}
