namespace LorbeRel.Core.Models.Meshnet.Contracts
{
    public enum MeshnetReturnStatus
    {
        Enabled,
        Failed
    }
}
