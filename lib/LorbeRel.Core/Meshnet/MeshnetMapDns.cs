namespace LorbeRel.Core.Meshnet
{
    public class MeshnetMapDns
    {
        public string[] Hosts { get; set; }
    }
}
