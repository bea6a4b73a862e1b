namespace LorbeRel.Core.Interfaces.Settings
{
    public interface IStaticAppSettings
    {
        string ChannelName();

        string AppVersion();
    }
}
