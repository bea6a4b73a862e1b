/*
 * Keeps a list of WCF client callback channels and broadcasts to them. Register must run inside a
 * service operation to add the calling client's channel. Derived classes call SafeCall to run an
 * action on each channel, dropping channels that fail with communication or disposal errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Service.Callback
{
    public class EventsCallbackBase<T> where T : class
    {
        protected readonly ILog Log = LogProvider.GetCurrentClassLogger();

        /// <summary>
        /// One lock guards the list for both registering and broadcasting. Callback actions
        /// therefore run while it is held, so a slow client also delays Register.
        /// </summary>
        private readonly object _instanceLock = new object();
        private readonly List<T> _callbacks = new List<T>();

        public void Register()
        {
            lock (_instanceLock)
            {
                // OperationContext.Current exists only during a WCF operation. Nothing checks for
                // duplicates, so adding the same channel twice makes it get each broadcast twice.
                _callbacks.Add(OperationContext.Current.GetCallbackChannel<T>());
            }
        }

        protected void SafeCall(Action<T> callbackAction)
        {
            lock (_instanceLock)
            {
                // Loops over a snapshot because the catch below removes entries from _callbacks,
                // which would break enumeration of the live list.
                foreach (var callback in _callbacks.ToList())
                {
                    try
                    {
                        // Skips an entry already removed earlier in this pass, such as a duplicate
                        // of a channel that just failed.
                        if (_callbacks.Contains(callback))
                        {
                            callbackAction(callback);
                        }
                    }
                    catch (Exception ex) when (ex is CommunicationException || ex is ObjectDisposedException)
                    {
                        // Removes every entry equal to the failed channel, duplicates included. A
                        // timeout keeps the channel for the next broadcast, and any other
                        // exception leaves the loop and propagates to the caller.
                        _callbacks.RemoveAll(c => c.Equals(callback));
                    }
                    catch (TimeoutException)
                    {
                        // no action needed, just skipping
                    }
                }
            }
        }
    }
}
