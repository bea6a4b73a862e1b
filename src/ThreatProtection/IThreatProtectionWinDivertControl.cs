using System.Threading.Tasks;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.Service.ThreatProtection
{
	/// <summary>
	/// Control for managing threat protection WinDivert kernel driver.
	/// </summary>
	public interface IThreatProtectionWinDivertControl
	{
		/// <summary>
		/// Detects presence of WinDivert kernel drivers on user system.
		/// </summary>
		/// <returns>Value, which indicates type of installed WinDivert and whether it is older than LorbeRel threat protection.</returns>
		WinDivertType DetectWinDivert();

		/// <summary>
		/// Removes the given version of WinDivert kernel driver, because it is installed and incompatible or could not be loaded.
        /// Updates the WinDivert defined sections in settings.
        /// Disables the threat protection if errors occur.
		/// </summary>
		Task RemoveWinDivert();

        /// <summary>
        /// Gets installed WinDivert
        /// </summary>
        /// <returns>Installed WinDivert</returns>
        ServiceDescriptor GetInstalledWinDivert();

        /// <summary>
        /// Gets WinDivert installed directory
        /// </summary>
        /// <returns>Directory path</returns>
        string GetInstallDirectory();
    }
}
