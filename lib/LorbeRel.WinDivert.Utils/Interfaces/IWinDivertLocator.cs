/*
 * Contract for finding the installed WinDivert service and its image path.
 */
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.WinDivert.Utils.Interfaces
{
    public interface IWinDivertLocator
    {
        ServiceDescriptor GetInstalledWinDivert();
    }
}
