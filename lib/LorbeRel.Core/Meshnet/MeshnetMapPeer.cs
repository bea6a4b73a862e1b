namespace LorbeRel.Core.Meshnet
{
    public class MeshnetMapPeer
    {
        public string Hostname { get; set; }

        public string[] Addresses { get; set; }

        public bool AllowIncomingConnections { get; set; }

        public bool AllowPeerTrafficRouting { get; set; }

        public bool AllowPeerLocalNetworkAccess { get; set; }
    }
}
