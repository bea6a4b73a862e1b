/*
 * Puts lookup of the product's install directory behind one method.
 */
namespace LorbeRel.Infrastructure.WinDivert
{
    public interface ILorbeRelDirectoryDetector
    {
        string GetInstallDirectory();
    }
}
