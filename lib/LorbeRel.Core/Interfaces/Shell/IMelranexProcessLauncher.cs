namespace LorbeRel.Core.Interfaces.Shell
{
    public interface IMelranexProcessLauncher
    {
        int? LaunchWithValidationAndWait(string filePath, string arguments);
    }
}
