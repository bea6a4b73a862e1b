// Stand-in for the packet NAT engine's options: plain settable values read by the running configuration.
using System;
using System.Net;
using LorbeRel.Nat.Mapping;

namespace LorbeRel.Nat.Entities
{
    public class NatOptions
    {
        public MelranexLogLevel LogLevel { get; set; } = MelranexLogLevel.Info;

        public Action<MelranexLogLevel, string> OnLogAction { get; set; }

        public bool ShouldAcceptAllClients { get; set; } = true;

        public Func<string, byte[], bool> DoLogPacket { get; set; }

        public Action<IPAddress> OnClientConnected { get; set; }

        public Action<IPAddress> OnClientDisconnected { get; set; }
    }
}
