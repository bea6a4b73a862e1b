/*
 * Turns analytics events from the VPN connection manager into application events. The constructor
 * subscribes to AnalyticsEventRaised. Only DnsExceededChunks events are handled: each publishes
 * MagicDnsFailed with the event's value, and all other analytics types are ignored.
 */
using System.Threading;
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Models.Notifications;
using Liberation.Vpn.VPN;
using Melranex.Logging;

namespace LorbeRel.Service.VpnService
{
    public class LiberationAnalyticsListener
    {
        private readonly IEventFacade _eventFacade;

        public LiberationAnalyticsListener(IVpnConnectionManager vpnConnectionManager, IEventFacade eventFacade)
        {
            _eventFacade = eventFacade;
            // The handler is attached here and never detached, so it stays active while the
            // connection manager holds it.
            vpnConnectionManager.AnalyticsEventRaised += CallbackAnalyticsRaised;
        }

        private void CallbackAnalyticsRaised(object? sender, VpnAnalyticsEventArgs e)
        {
            if (e.AnalyticsType == LiberationVpnAnalyticsEventType.DnsExceededChunks)
            {
                // Publishing runs on a separate task so the manager's callback returns without
                // waiting. The task is not awaited, so exceptions from Publish do not reach the
                // event raiser.
                Task.Factory.StartNew(() => _eventFacade.Publish(new MagicDnsFailed(e.Value)),
                    CancellationToken.None);
            }
        }
    }
}
