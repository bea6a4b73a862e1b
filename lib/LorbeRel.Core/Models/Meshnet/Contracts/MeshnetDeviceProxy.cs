namespace LorbeRel.Core.Models.Meshnet.Contracts
{
    // Mapped to and from the engine's device record by matching property names.
    public class MeshnetDeviceProxy
    {
    }
}
