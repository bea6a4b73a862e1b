namespace LorbeRel.Core.Enums
{
    public enum CurrentRunningApplication
    {
        None,
        App,
        Service
    }
}
