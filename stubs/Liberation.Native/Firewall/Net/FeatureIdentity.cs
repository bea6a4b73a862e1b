// Stand-in for the native firewall wrapper: identity of one firewall feature (provider, rule group).
using System;

namespace Liberation.Native.Firewall.Net
{
    public class FeatureIdentity
    {
        public FeatureIdentity(Guid id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Description { get; }
    }
}
