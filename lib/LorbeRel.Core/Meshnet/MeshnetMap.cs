namespace LorbeRel.Core.Meshnet
{
    public class MeshnetMap
    {
        public string[] Addresses { get; set; }

        public MeshnetMapJsonResponse JsonResponse { get; set; }

        public MeshnetMapDns Dns { get; set; }

        public MeshnetMapPeer[] Peers { get; set; }

        public MeshnetMapDerpServer[] DerpServers { get; set; }
    }
}
