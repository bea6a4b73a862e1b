namespace LorbeRel.Core.Meshnet
{
    public class MeshnetMapDerpServer
    {
        public string Ipv4 { get; set; }
    }
}
