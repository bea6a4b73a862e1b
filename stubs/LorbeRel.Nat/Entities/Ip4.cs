// Stand-in for the packet NAT engine's IPv4 address value.
using System;
using System.Net;

namespace LorbeRel.Nat.Entities
{
    public readonly struct Ip4 : IEquatable<Ip4>
    {
        public Ip4(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public bool Equals(Ip4 other) => Value == other.Value;

        public override bool Equals(object obj) => obj is Ip4 other && Equals(other);

        public override int GetHashCode() => (int)Value;

        public override string ToString() =>
            new IPAddress(new[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value }).ToString();
    }
}
