namespace LorbeRel.Core.Models.Settings
{
    public enum AppType
    {
        Regular,
        Service
    }
}
