namespace LorbeRel.Core.Interfaces.Shell
{
    public interface IProcessLauncher
    {
    }
}
