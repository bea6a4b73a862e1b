namespace LorbeRel.Core.Models.Meshnet
{
    public class MeshnetDebugStats
    {
        public string ServiceState { get; set; }

        public string WinDivertInstallPath { get; set; }

        public bool IsIpEnabled { get; set; }

        public bool IsMeshnetFcEnabled { get; set; }
    }
}
