// Stand-in for the packet NAT engine's log level enum.
namespace LorbeRel.Nat.Mapping
{
    public enum MelranexLogLevel
    {
        None,
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
