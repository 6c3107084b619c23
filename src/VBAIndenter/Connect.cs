using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Vbe.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using VbaApi;

namespace VBAIndenter
{
    /// <summary>
    /// The add-in object that the VBA editor creates and loads. OnConnection sets the session, the
    /// API database, the menu, the event monitors and the COM server going; OnDisconnection undoes
    /// all of it.
    /// </summary>
    [ComVisible(true)]
    [Guid(ProgramPaths.ConnectClassId)]
    [ProgId(ProgramPaths.ConnectProgId)]
    public class Connect : IDTExtensibility2
    {
        private const string PopupKey = "VBAIndenter";

        private VBE vbe;
        private AddIn addIn;
        private CommandBarPopup popup;
        // One advised connection point per menu button, kept so the sinks can be unadvised.
        private readonly List<KeyValuePair<IConnectionPoint, int>> connections = new List<KeyValuePair<IConnectionPoint, int>>();
        private Window apiViewerWindow;
        private APIViewerHost apiViewer;

        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            vbe = (VBE)Application;
            addIn = AddInInst as AddIn;
            VbeSession.Instance.SetApplication(vbe);
            IndenterTools.Instance.Initializer(vbe);
            CommandBarManager.Initialize(vbe.CommandBars);

            // The plain file first, then the PtrSafe file, which merges into the same entries.
            if (!ApiDatabase.Instance.isDataLoaded)
            {
                ApiDatabase.Instance.LoadResource("Win32API.txt");
                ApiDatabase.Instance.InitializeApiInfos();
                ApiDatabase.Instance.LoadResource("Win32API_PtrSafe.txt");
                ApiDatabase.Instance.InitializeApiInfos();
                ApiDatabase.Instance.isDataLoaded = true;
            }

            popup = (CommandBarPopup)CommandBarManager.Instance.AddControlToBar(VbeSession.Instance.ActiveMenuBar, PopupKey, MsoControlType.msoControlPopup, Type.Missing);
            AddButton("IndentProcedure", () => CodeIndenter.Instance.Indent(CodeIndenter.IndentType.CurrentProcedure));
            AddButton("IndentModule", () => CodeIndenter.Instance.Indent(CodeIndenter.IndentType.CurrentModule));
            AddButton("IndentProject", () => CodeIndenter.Instance.Indent(CodeIndenter.IndentType.Project));
            AddButton("ArrangeBlankLines", () => CodeIndenter.Instance.Indent(CodeIndenter.IndentType.BlankLines));
            AddButton("CheckApiDeclaration", () => IndenterTools.Instance.FN_VBE_ApiPattern(ApiDatabase.Instance));
            AddButton("ConvertToPtrSafe", () => IndenterTools.Instance.FN_VBE_ApiPtrsafePattern(ApiDatabase.Instance, false));
            AddButton("ConvertToPtrSafeFix", () => IndenterTools.Instance.FN_VBE_ApiPtrsafePattern(ApiDatabase.Instance, true));
            AddButton("APIViewer", ShowApiViewer);

            ComponentEventMonitor.Instance.AttachEvents(VbeSession.Instance.Components);
            ProjectsWatcher.Instance.Attach(vbe);
            ComServer.Instance.RegisterROT();
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            foreach (var connection in connections)
            {
                connection.Key.Unadvise(connection.Value);
            }
            connections.Clear();
            CommandBarManager.Instance.RemoveMatchingControls(VbeSession.Instance.ActiveMenuBar, PopupKey, true);
            popup = null;
            if (apiViewer != null)
            {
                apiViewer.ReleaseNativeWindowsHandle();
            }
            ComServer.Instance.Dispose();
            ComponentEventMonitor.Instance.Dispose();
            ProjectsWatcher.Instance.Release();
            VbeSession.Instance.Dispose();
            CommandBarManager.Instance.Dispose();
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        /// <summary>
        /// Adds one button to the popup; its clicks come through a sink advised on the button's
        /// CommandBarEvents and run the job.
        /// </summary>
        private void AddButton(string key, Action job)
        {
            CommandBarButton button = CommandBarManager.Instance.AddButtonToPopup(popup, key, 0);
            var sink = new CommandBarControlEventsSink();
            sink.CommandBarControlClick += (sender, e) => job();
            var container = (IConnectionPointContainer)vbe.Events.get_CommandBarEvents(button);
            Guid iid = typeof(_dispCommandBarControlEvents).GUID;
            container.FindConnectionPoint(ref iid, out IConnectionPoint connectionPoint);
            connectionPoint.Advise(sink, out int cookie);
            connections.Add(new KeyValuePair<IConnectionPoint, int>(connectionPoint, cookie));
        }

        /// <summary>
        /// The tool window is created on the first click; every click shows it.
        /// </summary>
        private void ShowApiViewer()
        {
            if (apiViewerWindow == null)
            {
                object docObj = null;
                string caption = Localizer.Instance.GetText("APIViewer", "API Viewer");
                apiViewerWindow = vbe.Windows.CreateToolWindow(addIn, ProgramPaths.ApiViewerProgId, caption, "{" + ProgramPaths.ApiViewerClassId + "}", ref docObj);
                apiViewer = (APIViewerHost)docObj;
                apiViewer.IsInitialized(ApiDatabase.Instance);
                apiViewer.InitListener((IntPtr)apiViewerWindow.HWnd);
            }
            apiViewerWindow.Visible = true;
        }
    }
}
