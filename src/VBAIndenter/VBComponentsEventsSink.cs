using Microsoft.Vbe.Interop;
using System;

namespace VBAIndenter
{
    /// <summary>
    /// Receives the events of a VBComponents collection through its connection point and re-raises
    /// them as .NET events.
    /// </summary>
    public class VBComponentsEventsSink : _dispVBComponentsEvents
    {
        public event EventHandler<DispatcherEventArgs<VBComponent>> VBComponentAdded;
        public event EventHandler<DispatcherEventArgs<VBComponent>> VBComponentRemoved;
        public event EventHandler<DispatcherEventArgs<VBComponent>> VBComponentSelected;
        public event EventHandler<DispatcherEventArgs<VBComponent>> VBComponentActivated;

        public void ItemAdded(VBComponent VBComponent)
        {
            VBComponentAdded?.Invoke(this, new DispatcherEventArgs<VBComponent>(VBComponent));
        }

        public void ItemRemoved(VBComponent VBComponent)
        {
            VBComponentRemoved?.Invoke(this, new DispatcherEventArgs<VBComponent>(VBComponent));
        }

        public void ItemRenamed(VBComponent VBComponent, string OldName)
        {
        }

        public void ItemSelected(VBComponent VBComponent)
        {
            VBComponentSelected?.Invoke(this, new DispatcherEventArgs<VBComponent>(VBComponent));
        }

        public void ItemActivated(VBComponent VBComponent)
        {
            VBComponentActivated?.Invoke(this, new DispatcherEventArgs<VBComponent>(VBComponent));
        }

        public void ItemReloaded(VBComponent VBComponent)
        {
        }
    }
}
