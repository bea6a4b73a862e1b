/*
 * Contract for classifying the installed WinDivert driver, fetching its service descriptor and
 * reporting the install directory.
 */
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.Infrastructure.WinDivert
{
    public interface ILorbeRelWinDivertLocator
    {
        WinDivertType Detect();

        ServiceDescriptor GetInstalledWinDivert();

        string GetInstallDirectory();
    }
}
