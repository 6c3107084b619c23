using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VbeHost;
using Xunit;

namespace VBAIndenter.Tests
{
    /// <summary>
    /// One test a job, started as its user starts it.
    /// </summary>
    public class JobTests
    {
        private static readonly string[] TwoProcedures = { "Sub A()", "x = 1", "End Sub", "Sub B()", "If x Then", "y = 1", "End If", "End Sub" };

        [Fact]
        public void IndentProcedureIndentsOnlyTheProcedureAtTheSelection()
        {
            using (var session = new Session(TwoProcedures))
            {
                session.Select(6);
                session.Click("Indent Procedure");
                Assert.Equal(new[] { "Sub A()", "x = 1", "End Sub", "Sub B()", "    If x Then", "        y = 1", "    End If", "End Sub", "" }, session.Lines());
            }
        }

        [Fact]
        public void IndentModuleIndentsEveryProcedure()
        {
            using (var session = new Session(TwoProcedures))
            {
                session.Click("Indent Module");
                Assert.Equal(new[] { "Sub A()", "    x = 1", "End Sub", "Sub B()", "    If x Then", "        y = 1", "    End If", "End Sub", "" }, session.Lines());
            }
        }

        [Fact]
        public void IndentProjectIndentsEveryModule()
        {
            using (var session = new Session("Sub A()", "x = 1", "End Sub"))
            {
                session.Add("Module2", "Function B()", "B = 2", "End Function");
                session.Click("Indent Project");
                Assert.Equal("    x = 1", session.Lines()[1]);
                Assert.Equal("    B = 2", session.Lines("Module2")[1]);
            }
        }

        [Fact]
        public void ArrangeBlankLinesSeparatesProceduresByOneBlankLine()
        {
            using (var session = new Session("Option Explicit", "Dim a As Long", "", "Sub A()", "End Sub", "", "", "Sub B()", "End Sub", "Sub C()", "End Sub"))
            {
                session.Click("Arrange Blank Lines");
                Assert.Equal(new[] { "Option Explicit", "Dim a As Long", "", "Sub A()", "End Sub", "", "Sub B()", "End Sub", "", "Sub C()", "End Sub" }, session.Lines());
            }
        }

        [Fact]
        public void CheckApiDeclarationOffersTheDatabaseStatement()
        {
            using (var session = new Session("Private Declare Function GetParent Lib \"user32\" (ByVal hwnd As Long) As Long"))
            {
                var dialogs = session.ClickAnswering("Check API Declaration", "Yes");
                Assert.Contains("API的定义与数据库不一致", Assert.Single(dialogs));
                Assert.Equal("'Private Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long", session.Lines()[0]);
                Assert.Equal(2, session.Lines().Length);
            }
        }

        [Fact]
        public void ConvertToPtrSafeWrapsTheDeclarationInAWin64Block()
        {
            using (var session = new Session("Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long", "Sub A()", "End Sub"))
            {
                session.Click("Convert to PtrSafe");
                Assert.Equal(new[]
                {
                    "#If Win64 Then",
                    "    Declare PtrSafe Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As LongPtr) As LongPtr",
                    "#Else",
                    "    Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long",
                    "#End If",
                    "",
                    "Sub A()",
                    "End Sub",
                }, session.Lines());
            }
        }

        [Fact]
        public void ConvertToPtrSafeFixingTheOriginalTakesBothBranchesFromTheDatabase()
        {
            using (var session = new Session("Declare Function GetParent Lib \"user32.dll\" (ByVal h As Long) As Long"))
            {
                session.Click("Convert to PtrSafe (fix original)");
                Assert.Equal("    Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long", session.Lines()[3]);
            }
        }
        [Fact]
        public void ApiViewerSearchesShowsTheTextsAndCopiesThem()
        {
            using (var session = new Session("Sub A()", "End Sub"))
            {
                session.Click("API Viewer");
                var window = Assert.Single(session.Editor.WindowList.ToolWindows);
                Assert.Equal("API Viewer", window.Form.Text);
                var viewer = Assert.IsType<APIViewerHost>(window.Form.Controls[0]);
                Assert.Equal(new[] { "WindowFromPoint - user32" }, Viewer.Search(viewer, "Declare", "fromPOINT"));
                string content = Viewer.Show(viewer, 0);
                Assert.Contains("'x86\nDeclare Function WindowFromPoint Lib \"user32\" Alias \"WindowFromPoint\" (ByVal xPoint As Long, ByVal yPoint As Long) As Long", content);
                Assert.Contains("'x64\nDeclare PtrSafe Function WindowFromPoint Lib \"user32\" Alias \"WindowFromPoint\" (ByVal Point As LongLong) As LongPtr", content);
                Assert.Contains("'x86\nDeclare PtrSafe Function WindowFromPoint Lib \"user32\" Alias \"WindowFromPoint\" (ByVal xPoint As Long, ByVal yPoint As Long) As LongPtr", content);
                Viewer.Find<Button>(viewer, "btnCopy2Clipboard").PerformClick();
                Assert.Equal(content, Clipboard.GetText());
                window.Visible = false;
                session.Click("API Viewer");
                Assert.True(Assert.Single(session.Editor.WindowList.ToolWindows).Visible);
            }
        }

        [Fact]
        public void ComServerInTheRunningObjectTableInsertsAStatementAtTheSelection()
        {
            using (var session = new Session("Sub A()", "End Sub"))
            {
                session.Select(2);
                var server = Program.ActiveComServer();
                Assert.Equal("1.0", server.GetVersion());
                server.ReadCode2VBE(Packages.Xml("Statement", "x = 1"));
                Assert.Equal(new[] { "Sub A()", "x = 1", "End Sub" }, session.Lines());
            }
        }

        [Fact]
        public void CopyDataHelperSendsThePackageToTheWindowWithTheTitle()
        {
            using (var form = new Form { Text = "Receiver " + Guid.NewGuid() })
            {
                form.Show();
                Application.DoEvents();
                var package = new TypeModel.VBACodePackage { CodeName = "A", CodeType = TypeModel.CodeType.SubProcedure, CodeContent = "Sub A()\nEnd Sub" };
                COPYDATAHelper.Instance.Send(form.Text, package);
                IntPtr window = COPYDATAHelper.FindWindow(null, form.Text);
                Assert.Equal(3, BitConverter.ToInt32(NativeWindows.Property(window, "WM_COPYDATA_DWDATA"), 0));
                string xml = Encoding.UTF8.GetString(NativeWindows.Property(window, "WM_COPYDATA_DATA"));
                Assert.Contains("<CodeContent>Sub A()\nEnd Sub</CodeContent>", xml);
                Assert.Contains("<CodeType>SubProcedure</CodeType>", xml);
            }
        }

        [Fact]
        public void ToolWindowHostFitsItsWindowPassesF3AndSetsThePaletteWidth()
        {
            using (var session = new Session("Sub A()", "End Sub"))
            {
                object docObj = null;
                var window = (EditorWindow)session.Editor.Windows.CreateToolWindow(new HostAddIn(), typeof(KeyRecordingHost).FullName, "Tool", "{00000000-0000-0000-0000-000000000001}", ref docObj);
                var host = (KeyRecordingHost)docObj;
                window.Visible = true;
                host.InitListener((IntPtr)window.HWnd);
                var content = new KeyedControl();
                host.AddUserControl(content);
                Assert.Equal(window.Form.ClientSize, host.Size);
                content.Press(Keys.A);
                content.Press(Keys.F3);
                Assert.Equal(new[] { Keys.F3 }, host.Pressed.ToArray());
                Assert.Equal(window.Form.Handle, host.GrandParentHandle(out string className));
                Assert.Equal("VBFloatingPalette", className);
                host.ResizeGrandParentWidth(321);
                VbaApi.NativeMethods.GetWindowRect(window.Form.Handle, out VbaApi.NativeMethods.RECT rect);
                Assert.Equal(321, rect.right - rect.left);
            }
        }
    }

    public class KeyRecordingHost : ToolWindowHost
    {
        public readonly System.Collections.Generic.List<Keys> Pressed = new System.Collections.Generic.List<Keys>();

        public override void KeyPressed(Keys pressedKey)
        {
            Pressed.Add(pressedKey);
        }
    }

    public class KeyedControl : UserControl
    {
        public void Press(Keys key)
        {
            var message = Message.Create(Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            ProcessKeyMessage(ref message);
        }
    }

    internal static class Packages
    {
        public static string Xml(string codeType, string content)
        {
            return "<VBACodePackage><CodeName>n</CodeName><CodeType>" + codeType + "</CodeType><CodeContent>" + System.Security.SecurityElement.Escape(content) + "</CodeContent></VBACodePackage>";
        }
    }

    internal static class Viewer
    {
        public static T Find<T>(Control viewer, string name) where T : Control
        {
            return (T)viewer.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Picks the filter, types the text and presses Search; gives the results shown.
        /// </summary>
        public static string[] Search(APIViewerHost viewer, string filter, string text)
        {
            Find<ComboBox>(viewer, "cmbSearchfilter").SelectedItem = filter;
            Find<TextBox>(viewer, "tbxSearchText").Text = text;
            Find<Button>(viewer, "btnSearch").PerformClick();
            return Find<ListBox>(viewer, "lbxSearchresults").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>
        /// Clicks a result as the mouse does; gives the text shown for it.
        /// </summary>
        public static string Show(APIViewerHost viewer, int index)
        {
            var list = Find<ListBox>(viewer, "lbxSearchresults");
            var bounds = list.GetItemRectangle(index);
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + 2, 0) });
            return Find<TextBox>(viewer, "tbxContent").Text;
        }
    }
}
