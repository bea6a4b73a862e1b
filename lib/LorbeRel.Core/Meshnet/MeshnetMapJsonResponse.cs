namespace LorbeRel.Core.Meshnet
{
    public class MeshnetMapJsonResponse
    {
        public string Data { get; set; }
    }
}
