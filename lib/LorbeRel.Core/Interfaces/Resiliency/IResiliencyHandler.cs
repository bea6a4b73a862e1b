namespace LorbeRel.Core.Interfaces.Resiliency
{
    public interface IResiliencyHandler
    {
        bool VpnChangingConnection { set; }
    }
}
