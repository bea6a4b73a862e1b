namespace LorbeRel.Core.Models.Meshnet
{
    public enum MeshnetState
    {
        Disabled,
        Disconnected,
        Connected
    }
}
