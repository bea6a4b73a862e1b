namespace LorbeRel.Core.Interfaces.LibNudler
{
    public interface INudlerGenerator
    {
    }
}
