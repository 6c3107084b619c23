/*
 * Implements the VBE command bar control event interface and re-raises each Click callback as a
 * .NET event whose arguments carry the clicked control. The handler list changes lock-free, so
 * subscribers on any thread can add or remove themselves while clicks are being raised.
 */
using Microsoft.Vbe.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace VBAIndenter
{
    public class CommandBarControlEventsSink : _dispCommandBarControlEvents
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EventHandler<DispatcherEventArgs<object>> _dispatchClicked;

        public event EventHandler<DispatcherEventArgs<object>> CommandBarControlClick
        {   //backing event
            // Reads the current delegate, builds the combined one, and stores it only if no other
            // thread changed the field in between; otherwise it retries.
            add
            {
                EventHandler<DispatcherEventArgs<object>> handler;
                EventHandler<DispatcherEventArgs<object>> updated;
                do
                {
                    handler = _dispatchClicked;
                    updated = (EventHandler<DispatcherEventArgs<object>>)Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange(
                  ref _dispatchClicked, updated, handler) != handler);
            }
            // Works like add, using Delegate.Remove, which leaves the list unchanged if the
            // handler is absent.
            remove
            {
                EventHandler<DispatcherEventArgs<object>> handler;
                EventHandler<DispatcherEventArgs<object>> updated;
                do
                {
                    handler = _dispatchClicked;
                    updated = (EventHandler<DispatcherEventArgs<object>>)Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange(
                  ref _dispatchClicked, updated, handler) != handler);
            }
        }
        //end backing event

        public void Click(object CommandBarControl, ref bool handled, ref bool CancelDefault)
        {
            // The handled and CancelDefault flags are never set, so the host's default behaviour
            // still runs.
            RaiseClick(_dispatchClicked, CommandBarControl);
        }

        private void RaiseClick(EventHandler<DispatcherEventArgs<object>> dispatched, object CommandBarControl)
        {
            // The invocation list is a snapshot, so a concurrent unsubscribe cannot null it
            // between the check and the call.
            var handler = dispatched;
            if (handler != null)
            {
                handler(this, new DispatcherEventArgs<object>(CommandBarControl));
            }
        }
    }
}
