namespace LorbeRel.Core.Enums
{
    public enum MelranexLynxImplementationType
    {
        Telio,
        Native
    }
}
