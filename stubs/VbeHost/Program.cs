// Stand-in for the VBA editor as a host program: it builds one project from .bas and .cls files,
// loads the add-in by its ProgId, and reads typed commands from standard input while its WinForms
// windows stay live. It does the host's part and no more.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Vbe.Interop;
using VBAIndenter;

namespace VbeHost
{
    public static class Program
    {
        public const string AddInProgId = "VBAIndenter.Connect";
        public const string ComServerClassId = "9B3F9B1B-C52F-4334-926C-8420F6C46BC5";

        [DllImport("libvbawin32.so")]
        private static extern int GetActiveObject(ref Guid clsid, IntPtr reserved, [MarshalAs(UnmanagedType.IUnknown)] out object unknown);

        /// <summary>
        /// Builds the editor with one project, VBAProject, from .bas (standard) and .cls (class)
        /// files named as their modules, with the first module's pane open.
        /// </summary>
        public static Editor Build(params string[] files)
        {
            var editor = new Editor();
            var project = editor.AddProject("VBAProject");
            foreach (var file in files)
            {
                var type = Path.GetExtension(file).ToLower() == ".cls" ? vbext_ComponentType.vbext_ct_ClassModule : vbext_ComponentType.vbext_ct_StdModule;
                var component = project.Components.Add(Path.GetFileNameWithoutExtension(file), type);
                component.Module.AddFromString(File.ReadAllText(file).TrimEnd('\r', '\n'));
            }
            editor.Open(project.Components.Items.FirstOrDefault());
            return editor;
        }

        /// <summary>
        /// Loads the add-in by its ProgId and connects it, as the editor does at its start.
        /// </summary>
        public static IDTExtensibility2 Load(Editor editor)
        {
            var addIn = (IDTExtensibility2)ComClasses.Create(AddInProgId);
            Array custom = new object[0];
            addIn.OnConnection(editor, ext_ConnectMode.ext_cm_Startup, new HostAddIn(), ref custom);
            addIn.OnStartupComplete(ref custom);
            return addIn;
        }

        public static void Unload(IDTExtensibility2 addIn)
        {
            Array custom = new object[0];
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        /// <summary>
        /// As another program does: finds the object registered for ComServer's class id in the
        /// running object table and hands it the code.
        /// </summary>
        public static void Send(string code)
        {
            ActiveComServer().ReadCode2VBE(code);
        }

        public static IConnectUtilities ActiveComServer()
        {
            var clsid = new Guid(ComServerClassId);
            int result = GetActiveObject(ref clsid, IntPtr.Zero, out object unknown);
            if (result != 0)
                throw new COMException("No object is registered for " + ComServerClassId, result);
            return (IConnectUtilities)unknown;
        }

        /// <summary>
        /// The menu item with this caption, searched through the menu bar and its popups.
        /// </summary>
        public static ControlBase FindMenuItem(Editor editor, string caption)
        {
            return ((Bar)editor.Bars.ActiveMenuBar).All().FirstOrDefault(c => c.Caption == caption);
        }

        [STAThread]
        public static int Main(string[] args)
        {
            Editor editor = Build(args);
            IDTExtensibility2 addIn = Load(editor);
            var invoker = new Control();
            invoker.CreateControl();
            var reader = new Thread(() =>
            {
                string line;
                bool running = true;
                while (running && (line = Console.ReadLine()) != null)
                    invoker.Invoke(new Action(() => running = Run(editor, line.Trim())));
                invoker.Invoke(new Action(() => { Unload(addIn); Application.ExitThread(); }));
            });
            reader.IsBackground = true;
            reader.Start();
            Application.Run();
            return 0;
        }

        /// <summary>
        /// Runs one typed command; false after quit.
        /// </summary>
        private static bool Run(Editor editor, string line)
        {
            var words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1] : "";
            var project = (Project)editor.ActiveVBProject;
            try
            {
                switch (words.Length == 0 ? "" : words[0].ToLower())
                {
                    case "":
                        break;
                    case "open":
                        editor.Open((Component)project.Components.Item(rest));
                        break;
                    case "select":
                        var numbers = rest.Split(' ').Where(w => w.Length > 0).Select(int.Parse).ToArray();
                        int startLine = numbers[0], startColumn = numbers.Length > 1 ? numbers[1] : 1;
                        int endLine = numbers.Length > 2 ? numbers[2] : startLine;
                        editor.ActiveCodePane.SetSelection(startLine, startColumn, endLine, numbers.Length > 3 ? numbers[3] : startColumn);
                        break;
                    case "menu":
                        foreach (var control in ((Bar)editor.Bars.ActiveMenuBar).All())
                            Console.WriteLine((control.Owner == ((Bar)editor.Bars.ActiveMenuBar).Controls ? "" : "  ") + control.Caption);
                        break;
                    case "click":
                        var item = FindMenuItem(editor, rest);
                        if (item == null)
                            throw new ArgumentException("No menu item " + rest);
                        item.Click();
                        break;
                    case "list":
                        var module = rest.Length == 0 ? (Module)editor.ActiveCodePane.CodeModule : ((Component)project.Components.Item(rest)).Module;
                        for (int i = 1; i <= module.CountOfLines; i++)
                            Console.WriteLine(i.ToString().PadLeft(4) + "  " + module[i, 1]);
                        break;
                    case "send":
                        Send(File.ReadAllText(rest));
                        break;
                    case "quit":
                        return false;
                    default:
                        throw new ArgumentException("Unknown command " + words[0] + ": open MODULE, select LINE [COL [ENDLINE [ENDCOL]]], menu, click CAPTION, list [MODULE], send FILE, quit");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
            }
            return true;
        }
    }
}
