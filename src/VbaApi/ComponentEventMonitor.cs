using System;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Vbe.Interop;
using VBAIndenter;

namespace VbaApi
{
    // subscribes to the COM connectionpoint of VBComponents
    internal class ComponentEventMonitor
    {
        // private fields
        private VBComponentsEventsSink _sink;
        private IConnectionPoint _cp;
        private int _cookie;

        /// <summary>
        /// Because these flags are static, there is one subscription per process. AttachEvents
        /// advises only the first VBComponents it receives.
        /// </summary>
        private static bool _added;

        private static ComponentEventMonitor _instance;

        private static bool _disposed;

        internal static ComponentEventMonitor Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        // constructor
        private ComponentEventMonitor() { }

        /// <summary>
        /// The single instance is created when the type is first used.
        /// </summary>
        static ComponentEventMonitor()
        {
            _added = false;
            _instance = null;
            _disposed = false;
            Instance = new ComponentEventMonitor();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are detached first. Unadvise then uses the cookie from Advise, so the source
        /// stops calling the sink; only from Dispose, since the finalizer thread may not call into
        /// the editor's connection point. Because _disposed is static, later calls do nothing after
        /// the first.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (_sink != null)
                {
                    _sink.VBComponentActivated -= OnComponentActivated;
                    _sink.VBComponentAdded -= OnComponentAdded;
                    _sink.VBComponentSelected -= OnComponentSelected;
                    _sink.VBComponentRemoved -= OnComponentRemoved;
                }
                if (_cp != null && disposing)
                {
                    _cp.Unadvise(_cookie);
                    OleInterop.ReleaseComObject(_cp);
                }
            }
            _disposed = true;
        }

        /// <summary>
        /// The finalizer runs the same unhooking, on the finalizer thread, but leaves the
        /// connection point alone.
        /// </summary>
        ~ComponentEventMonitor()
        {
            Dispose(false);
        }

        /// <summary>
        /// 初始化VBComponents事件
        /// </summary>
        /// <param name="vbcomponents"></param>
        internal void AttachEvents(VBComponents vbcomponents)
        {
            if (_added) return;
            _sink = new VBComponentsEventsSink();
            // The collection must support IConnectionPointContainer, otherwise the cast throws.
            // The interface GUID picks the VBComponents event source.
            var cpc = (IConnectionPointContainer)vbcomponents;
            var IID_DispVBComponentsEvents = typeof(_dispVBComponentsEvents).GUID;
            cpc.FindConnectionPoint(ref IID_DispVBComponentsEvents, out _cp);
            // The cookie is kept so Dispose can Unadvise.
            _cp.Advise(_sink, out _cookie);

            _sink.VBComponentActivated += OnComponentActivated;
            _sink.VBComponentAdded += OnComponentAdded;
            _sink.VBComponentSelected += OnComponentSelected;
            _sink.VBComponentRemoved += OnComponentRemoved;
            // This is set last, so if FindConnectionPoint or Advise throws, a later call tries
            // again.
            _added = true;
        }

        private void OnComponentRemoved(object sender, DispatcherEventArgs<VBComponent> e)
        {
        }

        private void OnComponentSelected(object sender, DispatcherEventArgs<VBComponent> e)
        {
        }

        private void OnComponentAdded(object sender, DispatcherEventArgs<VBComponent> e)
        {
        }

        private void OnComponentActivated(object sender, DispatcherEventArgs<VBComponent> e)
        {
            // Debug.WriteLine output appears only in builds where DEBUG is defined.
            Debug.WriteLine("VBComponentActivated:" + e.Item.Name);
        }
    }
}
