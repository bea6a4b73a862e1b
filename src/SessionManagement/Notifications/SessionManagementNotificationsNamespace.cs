// MeshnetManagerTunnel.cs imports this namespace; nothing in it is used.
namespace LorbeRel.Service.SessionManagement.Notifications
{
}
