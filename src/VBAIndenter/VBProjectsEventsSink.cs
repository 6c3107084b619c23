using Microsoft.Vbe.Interop;
using System;

namespace VBAIndenter
{
    /// <summary>
    /// Receives the events of the VBProjects collection through its connection point and re-raises
    /// them as .NET events.
    /// </summary>
    public class VBProjectsEventsSink : _dispVBProjectsEvents
    {
        public event EventHandler<DispatcherEventArgs<VBProject>> ProjectAdded;
        public event EventHandler<DispatcherEventArgs<VBProject>> ProjectRemoved;
        public event EventHandler<DispatcherEventArgs<VBProject>> ProjectActivated;

        public void ItemAdded(VBProject VBProject)
        {
            ProjectAdded?.Invoke(this, new DispatcherEventArgs<VBProject>(VBProject));
        }

        public void ItemRemoved(VBProject VBProject)
        {
            ProjectRemoved?.Invoke(this, new DispatcherEventArgs<VBProject>(VBProject));
        }

        public void ItemRenamed(VBProject VBProject, string OldName)
        {
        }

        public void ItemActivated(VBProject VBProject)
        {
            ProjectActivated?.Invoke(this, new DispatcherEventArgs<VBProject>(VBProject));
        }
    }
}
