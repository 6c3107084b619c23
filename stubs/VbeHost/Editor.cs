// Stand-in for the VBA editor's object model: the VBE, its projects and components, the
// connection points that raise their events, the tool windows and the add-in objects. Plain
// managed objects, held in memory; no real editor is behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Microsoft.Vbe.Interop;

namespace VbeHost
{
    /// <summary>
    /// A connection point: the sinks advised on it, by cookie.
    /// </summary>
    public class EventPoint : IConnectionPoint
    {
        private readonly Guid iid;
        private readonly IConnectionPointContainer container;
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private int nextCookie = 1;

        public EventPoint(Guid iid, IConnectionPointContainer container)
        {
            this.iid = iid;
            this.container = container;
        }

        public IEnumerable<T> Sinks<T>()
        {
            return sinks.Values.OfType<T>().ToList();
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = nextCookie++;
            sinks.Add(pdwCookie, pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            if (!sinks.Remove(dwCookie))
                throw new COMException("Not connected", unchecked((int)0x80040200));
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = iid;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = container;
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// An object that raises the events of one interface through its connection point.
    /// </summary>
    public class EventSource<TEvents> : IConnectionPointContainer
    {
        public EventSource()
        {
            Point = new EventPoint(typeof(TEvents).GUID, this);
        }

        public EventPoint Point { get; private set; }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(TEvents).GUID)
                throw new COMException("No such connection point", unchecked((int)0x80040200));
            ppCP = Point;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }
    }

    public class Projects : EventSource<_dispVBProjectsEvents>, VBProjects
    {
        public readonly List<Project> Items = new List<Project>();
    }

    public class Project : VBProject
    {
        public Project(string name)
        {
            Name = name;
            VBComponents = new Components();
        }

        public string Name { get; private set; }

        public VBComponents VBComponents { get; private set; }

        public Components Components
        {
            get { return (Components)VBComponents; }
        }
    }

    public class Components : EventSource<_dispVBComponentsEvents>, VBComponents
    {
        public readonly List<Component> Items = new List<Component>();

        public int Count
        {
            get { return Items.Count; }
        }

        public VBComponent Item(object index)
        {
            return Lookup.ByIndexOrName(Items, index, c => c.Name, "Subscript out of range");
        }

        /// <summary>
        /// A new module is named as the editor names it: Module or Class and the first free
        /// number.
        /// </summary>
        public VBComponent Add(vbext_ComponentType ComponentType)
        {
            string stem = ComponentType == vbext_ComponentType.vbext_ct_ClassModule ? "Class" : "Module";
            int number = 1;
            while (Items.Any(c => string.Equals(c.Name, stem + number, StringComparison.OrdinalIgnoreCase)))
                number++;
            var component = Add(stem + number, ComponentType);
            foreach (var sink in Point.Sinks<_dispVBComponentsEvents>())
                sink.ItemAdded(component);
            return component;
        }

        public Component Add(string name, vbext_ComponentType type)
        {
            var component = new Component(name, type);
            Items.Add(component);
            return component;
        }
    }

    public class Component : VBComponent
    {
        public Component(string name, vbext_ComponentType type)
        {
            Module = new Module(name);
            Type = type;
            Pane = new Pane(Module);
        }

        public Module Module { get; private set; }

        public Pane Pane { get; private set; }

        public vbext_ComponentType Type { get; private set; }

        public string Name
        {
            get { return Module.Name; }
            set { Module.Name = value; }
        }

        public CodeModule CodeModule
        {
            get { return Module; }
        }
    }

    public class CodePaneList : CodePanes
    {
    }

    public class AddInList : Addins
    {
    }

    public class HostAddIn : AddIn
    {
    }

    /// <summary>
    /// A window of the editor; a tool window shows its WinForms form.
    /// </summary>
    public class EditorWindow : Window
    {
        public EditorWindow(Form form)
        {
            Form = form;
        }

        public Form Form { get; private set; }

        public bool Visible
        {
            get { return Form != null && Form.Visible; }
            set
            {
                if (Form == null)
                    return;
                if (value)
                    Form.Show();
                else
                    Form.Hide();
            }
        }

        public int HWnd
        {
            get { return Form == null ? 0 : (int)Form.Handle; }
        }
    }

    public class WindowList : Windows
    {
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XSetClassHint(IntPtr display, IntPtr window, string[] hint);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        public readonly List<EditorWindow> ToolWindows = new List<EditorWindow>();

        /// <summary>
        /// Creates the control whose ProgId or full type name is given, docks it in a floating
        /// palette window with the caption, and hands it back through DocObj.
        /// </summary>
        public Window CreateToolWindow(AddIn AddInInst, string ProgId, string Caption, string GuidPosition, ref object DocObj)
        {
            var control = (Control)ComClasses.Create(ProgId);
            var form = new Form { Text = Caption, Width = 260, Height = 640, ShowInTaskbar = false };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            // The editor's floating tool windows are of the class VBFloatingPalette.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display != IntPtr.Zero)
            {
                XSetClassHint(display, form.Handle, new[] { "VBE", "VBFloatingPalette" });
                XCloseDisplay(display);
            }
            DocObj = control;
            var window = new EditorWindow(form);
            ToolWindows.Add(window);
            return window;
        }
    }

    public class EditorEvents : Events
    {
        public CommandBarEvents get_CommandBarEvents(object CommandBarControl)
        {
            return ((ControlBase)CommandBarControl).ClickEvents;
        }
    }

    public static class Lookup
    {
        /// <summary>
        /// An item of an editor collection by its 1-based index or its name (in any case); the
        /// editor's error otherwise.
        /// </summary>
        public static T ByIndexOrName<T>(List<T> items, object index, Func<T, string> name, string error) where T : class
        {
            var found = index is string
                ? items.FirstOrDefault(item => string.Equals(name(item), (string)index, StringComparison.OrdinalIgnoreCase))
                : Convert.ToInt32(index) >= 1 && Convert.ToInt32(index) <= items.Count ? items[Convert.ToInt32(index) - 1] : null;
            if (found == null)
                throw new ArgumentException(error);
            return found;
        }
    }

    /// <summary>
    /// Creates an object as CreateObject does here: the class whose ProgId attribute or full name
    /// is given, from the loaded assemblies.
    /// </summary>
    public static class ComClasses
    {
        public static object Create(string progId)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.FullName == progId || (t.GetCustomAttribute<ProgIdAttribute>()?.Value == progId));
            if (type == null)
                throw new COMException("ActiveX component can't create object: " + progId, unchecked((int)0x800A01AD));
            return Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// The editor: one set of projects, command bars, windows and events.
    /// </summary>
    public class Editor : VBE
    {
        private readonly Projects projects = new Projects();
        private Component selected;

        public Editor()
        {
            Bars = new Bars();
            WindowList = new WindowList();
            MainWindow = new EditorWindow(null);
        }

        public string Version
        {
            get { return "7.01"; }
        }

        public Bars Bars { get; private set; }

        public WindowList WindowList { get; private set; }

        public VBProjects VBProjects
        {
            get { return projects; }
        }

        public Microsoft.Office.Core.CommandBars CommandBars
        {
            get { return Bars; }
        }

        public CodePanes CodePanes { get; } = new CodePaneList();

        public Windows Windows
        {
            get { return WindowList; }
        }

        public Events Events { get; } = new EditorEvents();

        public Addins Addins { get; } = new AddInList();

        public VBComponent SelectedVBComponent
        {
            get { return selected; }
        }

        public Window MainWindow { get; private set; }

        public Window ActiveWindow
        {
            get { return MainWindow; }
        }

        public CodePane ActiveCodePane
        {
            get { return selected == null ? null : selected.Pane; }
        }

        public VBProject ActiveVBProject
        {
            get { return projects.Items.FirstOrDefault(); }
        }

        public Project AddProject(string name)
        {
            var project = new Project(name);
            projects.Items.Add(project);
            foreach (var sink in projects.Point.Sinks<_dispVBProjectsEvents>())
                sink.ItemAdded(project);
            return project;
        }

        /// <summary>
        /// Opens a module's code pane: it becomes the active pane and its component the selected
        /// one, and the component's events say so.
        /// </summary>
        public void Open(Component component)
        {
            selected = component;
            if (component == null)
                return;
            var components = ((Project)ActiveVBProject).Components;
            foreach (var sink in components.Point.Sinks<_dispVBComponentsEvents>())
            {
                sink.ItemSelected(component);
                sink.ItemActivated(component);
            }
        }
    }
}
