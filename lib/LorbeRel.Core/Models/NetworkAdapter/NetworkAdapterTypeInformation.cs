namespace LorbeRel.Core.Models.NetworkAdapter
{
    public class NetworkAdapterTypeInformation
    {
        public NetworkAdapterTypeInformation(string description, NetworkAdapterType type)
        {
            Description = description;
            Type = type;
        }

        public static NetworkAdapterTypeInformation Empty { get; } =
            new NetworkAdapterTypeInformation(string.Empty, NetworkAdapterType.Unknown);

        public string Description { get; set; }

        public NetworkAdapterType Type { get; set; }
    }
}
