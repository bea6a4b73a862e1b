namespace LorbeRel.Infrastructure.WinDivert
{
    public class LorbeRelDirectoryDetector : ILorbeRelDirectoryDetector
    {
    }
}
