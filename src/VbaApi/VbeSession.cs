/*
 * Wraps one VBE automation object in a shared session that hands out its command bars, windows,
 * projects, components and code panes. Alongside it are a watcher that subscribes to VBProjects
 * events and a set of Win32 imports. SetApplication must run before any getter can return anything
 * but null, since every getter starts from the static application field. Some getters fetch once
 * and keep the object until Dispose. Others pass their previous object to
 * OleInterop.ReleaseComObject and fetch a fresh one on each read. Dispose releases every cached
 * object and then the VBE itself, and GetHostInfo describes the host executable's name, bitness
 * and file version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using VBAIndenter;

namespace VbaApi
{
    /// <summary>
    /// Only one instance exists: the constructor is private and the static constructor creates it,
    /// so all callers share Instance and its cached COM objects.
    /// </summary>
    internal sealed class VbeSession : IDisposable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static VbeSession instance;

        /// <summary>
        /// Shared by every getter; it is null until SetApplication and again after Dispose, and in
        /// that state each getter returns null.
        /// </summary>
        private static Microsoft.Vbe.Interop.VBE application;

        /// <summary>
        /// Static flag that lets Dispose run its releases once; SetApplication clears it, so a
        /// session disposed earlier can be disposed again after a new VBE is set.
        /// </summary>
        private static bool disposed;

        internal static VbeSession Instance
        {
            get
            {
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        static VbeSession()
        {
            instance = null;
            application = null;
            // Creates the one instance when the type loads; it has no VBE until SetApplication is
            // called.
            Instance = new VbeSession();
        }

        /// <summary>
        /// The fields below cache COM objects handed out by the getters; Dispose releases whichever
        /// of them are non-null.
        /// </summary>
        private Microsoft.Office.Core.CommandBar activeMenuBar = null;
        private Microsoft.Office.Core.CommandBar toolsBar = null;
        private Microsoft.Office.Core.CommandBar codeWindowBar = null;
        private Microsoft.Office.Core.CommandBar breakCodeWindowBar = null;
        private Microsoft.Office.Core.CommandBars commandBars = null;
        private Microsoft.Vbe.Interop.CodePane activeCodePane = null;
        private Microsoft.Vbe.Interop.CodePanes codePanes = null;
        private Microsoft.Vbe.Interop.VBProject activeProject = null;
        private Microsoft.Vbe.Interop.VBProjects projects = null;
        private Microsoft.Vbe.Interop.VBComponents components = null;
        private Microsoft.Vbe.Interop.VBComponent selectedComponent = null;
        private Microsoft.Vbe.Interop.CodeModule selectedCodeModule = null;
        private Microsoft.Vbe.Interop.CodeModule codePaneModule = null;
        private Microsoft.Vbe.Interop.Window activeWindow = null;
        private Microsoft.Vbe.Interop.Window mainWindow = null;
        private Microsoft.Vbe.Interop.Windows windows = null;
        private Microsoft.Vbe.Interop.Addins addIns = null;

        private VbeSession()
        {
        }

        public void SetApplication(Microsoft.Vbe.Interop.VBE vbe)
        {
            // Clearing the flag first means that after a new VBE is set, the next Dispose performs
            // its releases again.
            disposed = false;

            if (vbe == null)
            {
                // A null VBE throws before the field changes, so any earlier application stays
                // set.
                throw new NullReferenceException();
            }

            application = vbe;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each cached object is released and nulled, ending with the VBE itself; the disposing
        /// argument does not change the steps, so the finalizer path performs the same releases.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (activeMenuBar != null)
            {
                OleInterop.ReleaseComObject(activeMenuBar);
            }

            activeMenuBar = null;

            if (toolsBar != null)
            {
                OleInterop.ReleaseComObject(toolsBar);
            }

            toolsBar = null;

            if (codeWindowBar != null)
            {
                OleInterop.ReleaseComObject(codeWindowBar);
            }

            codeWindowBar = null;

            if (breakCodeWindowBar != null)
            {
                OleInterop.ReleaseComObject(breakCodeWindowBar);
            }

            breakCodeWindowBar = null;

            if (commandBars != null)
            {
                OleInterop.ReleaseComObject(commandBars);
            }

            commandBars = null;

            if (selectedComponent != null)
            {
                OleInterop.ReleaseComObject(selectedComponent);
            }

            selectedComponent = null;

            if (components != null)
            {
                OleInterop.ReleaseComObject(components);
            }

            components = null;

            if (codePaneModule != null)
            {
                OleInterop.ReleaseComObject(codePaneModule);
            }

            codePaneModule = null;

            if (activeCodePane != null)
            {
                OleInterop.ReleaseComObject(activeCodePane);
            }

            activeCodePane = null;

            if (codePanes != null)
            {
                OleInterop.ReleaseComObject(codePanes);
            }

            codePanes = null;

            if (activeProject != null)
            {
                OleInterop.ReleaseComObject(activeProject);
            }

            activeProject = null;

            if (projects != null)
            {
                OleInterop.ReleaseComObject(projects);
            }

            projects = null;

            if (activeWindow != null)
            {
                OleInterop.ReleaseComObject(activeWindow);
            }

            activeWindow = null;

            if (mainWindow != null)
            {
                OleInterop.ReleaseComObject(mainWindow);
            }

            mainWindow = null;

            if (selectedCodeModule != null)
            {
                OleInterop.ReleaseComObject(selectedCodeModule);
            }

            selectedCodeModule = null;

            if (windows != null)
            {
                OleInterop.ReleaseComObject(windows);
            }

            windows = null;

            if (addIns != null)
            {
                OleInterop.ReleaseComObject(addIns);
            }

            addIns = null;

            // The VBE is released last, after the objects obtained from it.
            if (application != null)
            {
                OleInterop.ReleaseComObject(application);
            }

            application = null;

            // Set only after all releases. If a release throws, the flag stays clear and a later
            // Dispose starts over on the fields not yet cleared.
            disposed = true;
        }

        ~VbeSession()
        {
            Dispose(false);
        }

        /// <summary>
        /// Fetched once and kept; the named bar getters below index into this same collection, so
        /// they return null whenever no VBE is set.
        /// </summary>
        public Microsoft.Office.Core.CommandBars CommandBarCollection
        {
            get
            {
                if (commandBars != null)
                {
                    return commandBars;
                }

                if (application == null)
                {
                    return null;
                }

                commandBars = application.CommandBars;
                return commandBars;
            }
        }

        public Microsoft.Office.Core.CommandBar ActiveMenuBar
        {
            get
            {
                // Unlike the other bar getters, this one refetches on every read and first passes
                // the previous bar to OleInterop.ReleaseComObject. A caller should therefore take
                // what it needs before reading it again.
                if (activeMenuBar != null)
                {
                    OleInterop.ReleaseComObject(activeMenuBar);
                }

                if (CommandBarCollection == null)
                {
                    return null;
                }

                activeMenuBar = CommandBarCollection.ActiveMenuBar;
                return activeMenuBar;
            }
        }

        public Microsoft.Office.Core.CommandBar ToolsBar
        {
            get
            {
                if (toolsBar != null)
                {
                    return toolsBar;
                }

                if (CommandBarCollection == null)
                {
                    return null;
                }

                // Bars are looked up in the collection by name on the first read and then kept
                // until Dispose.
                toolsBar = CommandBarCollection["Tools"];
                return toolsBar;
            }
        }

        public Microsoft.Office.Core.CommandBar CodeWindowBar
        {
            get
            {
                if (codeWindowBar != null)
                {
                    return codeWindowBar;
                }

                if (CommandBarCollection == null)
                {
                    return null;
                }

                codeWindowBar = CommandBarCollection["Code Window"];
                return codeWindowBar;
            }
        }

        public Microsoft.Office.Core.CommandBar BreakCodeWindowBar
        {
            get
            {
                if (breakCodeWindowBar != null)
                {
                    return breakCodeWindowBar;
                }

                if (CommandBarCollection == null)
                {
                    return null;
                }

                breakCodeWindowBar = CommandBarCollection["Code Window (Break)"];
                return breakCodeWindowBar;
            }
        }

        public Microsoft.Vbe.Interop.CodePanes CodePaneCollection
        {
            get
            {
                // Refetched on every read, like Projects, SelectedComponent and ActiveWindow, with
                // the previous object released first.
                if (codePanes != null)
                {
                    OleInterop.ReleaseComObject(codePanes);
                }

                if (application == null)
                {
                    return null;
                }

                codePanes = application.CodePanes;
                return codePanes;
            }
        }

        public Microsoft.Vbe.Interop.VBProjects Projects
        {
            get
            {
                if (projects != null)
                {
                    OleInterop.ReleaseComObject(projects);
                }

                if (application == null)
                {
                    return null;
                }

                projects = application.VBProjects;
                return projects;
            }
        }

        public Microsoft.Vbe.Interop.VBComponents Components
        {
            get
            {
                if (components != null)
                {
                    OleInterop.ReleaseComObject(components);
                }

                // Goes through FetchActiveProject, so reading Components also replaces the object
                // ActiveProject returns. The components come from whichever project the VBE
                // reports active at that moment.
                if (FetchActiveProject() == null)
                {
                    return null;
                }

                components = activeProject.VBComponents;
                return components;
            }
        }

        public Microsoft.Vbe.Interop.VBProject ActiveProject
        {
            get
            {
                // Returns only what FetchActiveProject or Components last stored; it stays null
                // until one of them has run with a VBE set.
                return activeProject;
            }
        }

        public Microsoft.Vbe.Interop.VBComponent SelectedComponent
        {
            get
            {
                if (selectedComponent != null)
                {
                    OleInterop.ReleaseComObject(selectedComponent);
                }

                if (application == null)
                {
                    return null;
                }

                selectedComponent = application.SelectedVBComponent;
                return selectedComponent;
            }
        }

        public Microsoft.Vbe.Interop.CodeModule SelectedCodeModule
        {
            get
            {
                if (selectedCodeModule != null)
                {
                    OleInterop.ReleaseComObject(selectedCodeModule);
                }

                // Reading SelectedComponent here refreshes the selectedComponent field, which the
                // next line then reads; with no selection it yields null, and so does this getter.
                if (SelectedComponent == null)
                {
                    return null;
                }

                selectedCodeModule = selectedComponent.CodeModule;
                return selectedCodeModule;
            }
        }

        public Microsoft.Vbe.Interop.Window ActiveWindow
        {
            get
            {
                if (activeWindow != null)
                {
                    OleInterop.ReleaseComObject(activeWindow);
                }

                if (application == null)
                {
                    return null;
                }

                activeWindow = application.ActiveWindow;
                return activeWindow;
            }
        }

        public Microsoft.Vbe.Interop.CodePane CachedCodePane
        {
            get
            {
                // Returns the pane stored by the last FetchActiveCodePane or CodePaneModule call
                // without asking the VBE.
                return activeCodePane;
            }
        }

        public Microsoft.Vbe.Interop.CodeModule CodePaneModule
        {
            get
            {
                if (codePaneModule != null)
                {
                    OleInterop.ReleaseComObject(codePaneModule);
                }

                // Refreshes activeCodePane first, so the module belongs to the pane that is active
                // now, and CachedCodePane afterwards returns that same pane.
                if (FetchActiveCodePane() == null)
                {
                    return null;
                }

                codePaneModule = activeCodePane.CodeModule;
                return codePaneModule;
            }
        }

        public string Version
        {
            get
            {
                // Read straight from the VBE on each call; null when none is set.
                return application != null ? application.Version : null;
            }
        }

        public Microsoft.Vbe.Interop.Window MainWindow
        {
            get
            {
                // Fetched once and kept until Dispose, like Windows and AddIns below.
                if (mainWindow != null)
                {
                    return mainWindow;
                }

                if (application == null)
                {
                    return null;
                }

                mainWindow = application.MainWindow;
                return mainWindow;
            }
        }

        public Microsoft.Vbe.Interop.Windows Windows
        {
            get
            {
                if (windows != null)
                {
                    return windows;
                }

                if (application == null)
                {
                    return null;
                }

                windows = application.Windows;
                return windows;
            }
        }

        public Microsoft.Vbe.Interop.Addins AddIns
        {
            get
            {
                if (addIns != null)
                {
                    return addIns;
                }

                if (application == null)
                {
                    return null;
                }

                addIns = application.Addins;
                return addIns;
            }
        }

        public Microsoft.Vbe.Interop.CodePane FetchActiveCodePane()
        {
            // Releases the previously fetched pane, then asks the VBE for the active one. With no
            // VBE, null is returned and the field keeps its old reference.
            if (activeCodePane != null)
            {
                OleInterop.ReleaseComObject(activeCodePane);
            }

            if (application == null)
            {
                return null;
            }

            activeCodePane = application.ActiveCodePane;
            return activeCodePane;
        }

        public Microsoft.Vbe.Interop.VBProject FetchActiveProject()
        {
            // Same pattern as FetchActiveCodePane; the result is what ActiveProject and Components
            // then use.
            if (activeProject != null)
            {
                OleInterop.ReleaseComObject(activeProject);
            }

            if (application == null)
            {
                return null;
            }

            activeProject = application.ActiveVBProject;
            return activeProject;
        }

        public HostInfo GetHostInfo()
        {
            // The host is identified by the current process's main module rather than by the VBE,
            // so this works even before SetApplication.
            var fileName = Process.GetCurrentProcess().MainModule.FileName;
            var name = Path.GetFileNameWithoutExtension(fileName);

            // Example: a main module EXCEL.EXE gives the base name EXCEL, lowercased to excel,
            // which becomes Excel. A name not listed keeps its base name with its original casing.
            switch (name.ToLower())
            {
                case "excel":
                    name = "Excel";
                    break;
                case "winword":
                    name = "Word";
                    break;
                case "powerpnt":
                    name = "PowerPoint";
                    break;
                case "msaccess":
                    name = "Access";
                    break;
                case "outlook":
                    name = "Outlook";
                    break;
                case "acad":
                    name = "AutoCAD";
                    break;
                case "et":
                    name = "WPS";
                    break;
                case "coreldrw":
                    name = "CorelDRAW";
                    break;
                case "vb6":
                    name = "VB6.0";
                    break;
            }

            var is64Bit = false;
            // Is64Bit stays false unless the file exists and GetBinaryType reports
            // SCS_64BIT_BINARY, so a 32-bit host leaves it false.
            if (File.Exists(fileName))
            {
                NativeMethods.BinaryType binaryType;
                NativeMethods.GetBinaryType(fileName, out binaryType);
                if (binaryType == NativeMethods.BinaryType.SCS_64BIT_BINARY)
                {
                    is64Bit = true;
                }
            }

            // FileVersion is the version string from the executable's version resource.
            var versionInfo = FileVersionInfo.GetVersionInfo(fileName);
            return new HostInfo
            {
                Name = name,
                Is64Bit = is64Bit,
                FileVersion = versionInfo.FileVersion
            };
        }
    }

    /// <summary>
    /// Listens for project activated, added and removed events from the VBE's VBProjects collection
    /// through a COM connection point.
    /// </summary>
    internal class ProjectsWatcher
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static ProjectsWatcher instance = null;

        /// <summary>
        /// sink receives the events, and cookie holds the token from Advise that Unadvise needs in
        /// Release.
        /// </summary>
        private VBProjectsEventsSink sink;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint;
        private int cookie;
        private bool disposed;

        internal static ProjectsWatcher Instance
        {
            get
            {
                return instance;
            }

            private set
            {
                instance = value;
            }
        }

        static ProjectsWatcher()
        {
            // At this point the static application field is still null, so this first watcher does
            // not connect; only a watcher created by Attach does.
            Instance = new ProjectsWatcher();
        }

        private ProjectsWatcher()
        {
            if (application != null) Connect();
        }

        /// <summary>
        /// Called on the current Instance. It stores the VBE in the static field and replaces
        /// Instance with a new watcher whose constructor connects, so callers must read Instance
        /// again after attaching.
        /// </summary>
        public void Attach(Microsoft.Vbe.Interop.VBE vbe)
        {
            if (vbe == null)
            {
                throw new NullReferenceException();
            }

            application = vbe;
            Instance = new ProjectsWatcher();
        }

        public void Release()
        {
            Release(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unhooks the handlers, then unadvises with the cookie from Connect and releases the
        /// connection point; the finalizer thread leaves the connection point alone. It does this
        /// at most once per watcher.
        /// </summary>
        private void Release(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // For a watcher built without a VBE, sink and connectionPoint stay null, so both steps
            // are skipped.
            if (sink != null)
            {
                sink.ProjectActivated -= new EventHandler<DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject>>(OnProjectActivated);
                sink.ProjectRemoved -= new EventHandler<DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject>>(OnProjectRemoved);
                sink.ProjectAdded -= new EventHandler<DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject>>(OnProjectAdded);
            }

            if (connectionPoint != null && disposing)
            {
                connectionPoint.Unadvise(cookie);
                OleInterop.ReleaseComObject(connectionPoint);
            }

            disposed = true;
        }

        ~ProjectsWatcher()
        {
            Release(false);
        }

        private void Connect()
        {
            // The sink is advised before the handlers are added. The container is released right
            // after the point is found, because only the connection point is kept for Unadvise.
            sink = new VBProjectsEventsSink();
            System.Runtime.InteropServices.ComTypes.IConnectionPointContainer container = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)application.VBProjects;
            // The GUID of the VBProjects event interface selects which connection point the
            // container returns.
            Guid guid = typeof(Microsoft.Vbe.Interop._dispVBProjectsEvents).GUID;
            container.FindConnectionPoint(ref guid, out connectionPoint);
            OleInterop.ReleaseComObject(container);
            connectionPoint.Advise(sink, out cookie);
            sink.ProjectActivated += new EventHandler<DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject>>(OnProjectActivated);
            sink.ProjectAdded += new EventHandler<DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject>>(OnProjectAdded);
            sink.ProjectRemoved += new EventHandler<DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject>>(OnProjectRemoved);
        }

        private void OnProjectActivated(object sender, DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject> e)
        {
        }

        private void OnProjectAdded(object sender, DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject> e)
        {
        }

        private void OnProjectRemoved(object sender, DispatcherEventArgs<Microsoft.Vbe.Interop.VBProject> e)
        {
        }

        /// <summary>
        /// Static and shared by all watchers; Attach must set it before a new watcher is built, or
        /// Connect does not run.
        /// </summary>
        static private Microsoft.Vbe.Interop.VBE application = null;
    }

    /// <summary>
    /// Win32 imports; in this file only GetBinaryType is called, from GetHostInfo.
    /// </summary>
    internal class NativeMethods
    {
        /// <summary>
        /// Values match the SCS_ codes the Win32 GetBinaryType function writes to its output
        /// argument.
        /// </summary>
        public enum BinaryType : uint
        {
            SCS_32BIT_BINARY = 0,
            SCS_64BIT_BINARY = 6,
            SCS_DOS_BINARY = 1,
            SCS_OS216_BINARY = 5,
            SCS_PIF_BINARY = 3,
            SCS_POSIX_BINARY = 4,
            SCS_WOW_BINARY = 2
        }

        /// <summary>
        /// Returns false when the file is not an executable or cannot be read, and the output value
        /// is then not meaningful.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetBinaryType")]
        static public extern bool GetBinaryType(string lpApplicationName, out BinaryType lpBinaryType);

        [DllImport("user32.dll", EntryPoint = "GetParent")]
        static public extern System.IntPtr GetParent(System.IntPtr hWnd);

        /// <summary>
        /// Copies the window's class name into lpString, at most nMaxCount characters including the
        /// terminating null, and returns the length copied, or zero on failure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassName")]
        static public extern int GetClassName(System.IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// Field order matches the Win32 RECT layout so it marshals directly. Right and bottom are
        /// exclusive edges, so width is right minus left.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Gives the window's bounds in screen coordinates; GetClientRect below gives the client
        /// area relative to itself, with left and top zero.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        static public extern bool GetWindowRect(System.IntPtr handle, out RECT lpRect);

        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        static public extern bool GetClientRect(System.IntPtr handle, out RECT lpRect);

        /// <summary>
        /// Position is in screen coordinates for a top-level window and in the parent's client
        /// coordinates for a child window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        static public extern bool MoveWindow(System.IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static public extern int SendMessage(System.IntPtr hWnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Coordinates are in screen pixels.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetCursorPos")]
        static public extern bool SetCursorPos(int x, int y);
    }
}
