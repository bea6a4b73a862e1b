// Stand-in for the libtelio meshnet key pair (base64 X25519 keys).
namespace Liberation.Vpn.Meshnet.Models
{
    public class MeshnetKeyPair
    {
        public MeshnetKeyPair(string privateKey, string publicKey)
        {
            PrivateKey = privateKey;
            PublicKey = publicKey;
        }

        public string PrivateKey { get; }

        public string PublicKey { get; }
    }
}
