/*
 * Contract for removing the installed WinDivert service, if one exists.
 */
namespace LorbeRel.WinDivert.Utils.Interfaces
{
    public interface IInstanceSafeWinDivertInteractor
    {
        void RemoveWinDivert();
    }
}
