namespace LorbeRel.Core.Interfaces.ErrorHandling
{
    public interface ICrashCounter
    {
    }
}
