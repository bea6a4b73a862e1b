namespace LorbeRel.Core.Models.Meshnet
{
    public class MeshnetKeys
    {
        public string PrivateKey { get; set; }

        public string PublicKey { get; set; }

        public int UserId { get; set; }
    }
}
