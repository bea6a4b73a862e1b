// Declared so that the `using LorbeRel.ServiceProxy.Exceptions;` of the IPC service classes resolves; no type of it is used.
namespace LorbeRel.ServiceProxy.Exceptions
{
}
