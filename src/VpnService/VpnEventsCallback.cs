/*
 * Declares a nullable StatusChanged event carrying VpnStateChangedArgsProxy, null until a handler
 * subscribes.
 */
#nullable enable

using System;

using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.Service.VpnService
{
    public sealed class VpnEventsCallback
    {
        public event EventHandler<VpnStateChangedArgsProxy>? StatusChanged;
    }
}
