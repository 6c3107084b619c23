using System;
using System.Linq;
using System.Windows.Forms;
using VbeHost;
using Xunit;

namespace VBAIndenter.Tests
{
    /// <summary>
    /// What ReadCode2VBE does with each kind of package, and what it refuses; and COPYDATAHelper's
    /// refusal of an empty title.
    /// </summary>
    public class ComServerRuleTests
    {
        [Fact]
        public void MalformedCSharpAndPaneLessPackagesChangeNothing()
        {
            using (var session = new Session("Sub A()", "End Sub"))
            {
                var server = Program.ActiveComServer();
                server.ReadCode2VBE("<VBACodePackage><CodeContent>x = 1");
                server.ReadCode2VBE(Packages.Xml("CSharp", "int x = 1;"));
                session.Editor.Open(null);
                server.ReadCode2VBE(Packages.Xml("Statement", "x = 1"));
                Assert.Equal(new[] { "Sub A()", "End Sub" }, session.Lines());
            }
        }

        [Fact]
        public void TextIsInsertedAsCommentLines()
        {
            using (var session = new Session("Sub A()", "End Sub"))
            {
                session.Select(2);
                Program.Send(Packages.Xml("Text", "first\n\n'second"));
                Assert.Equal(new[] { "Sub A()", "'first", "'second", "End Sub" }, session.Lines());
            }
        }

        [Fact]
        public void AModuleTakesItsNameFromTheHeaderAndADuplicateNameIsRefused()
        {
            using (var session = new Session("Sub A()", "End Sub"))
            {
                var dialogs = Dialogs.Answer(() => Program.Send(Packages.Xml("ClassModule", "''ModuleName=\"Tools\"\nSub T()\nEnd Sub")), "OK");
                Assert.Single(dialogs);
                var tools = (Component)session.Project.Components.Item("Tools");
                Assert.Equal(Microsoft.Vbe.Interop.vbext_ComponentType.vbext_ct_ClassModule, tools.Type);
                Assert.Equal(new[] { "Sub T()", "End Sub" }, session.Lines("Tools"));
                Dialogs.Answer(() => Program.Send(Packages.Xml("StandardModule", "Sub U()\nEnd Sub")), "=Module1");
                Assert.Equal(new[] { "Module1", "Tools" }, session.Project.Components.Items.Select(c => c.Name));
                Assert.Equal(new[] { "Sub A()", "End Sub" }, session.Lines());
            }
        }

        [Fact]
        public void CopyDataHelperSendsNothingForAnEmptyTitle()
        {
            using (var form = new Form { Text = "" })
            {
                form.Show();
                Application.DoEvents();
                var package = new TypeModel.VBACodePackage { CodeType = TypeModel.CodeType.Statement, CodeContent = "x = 1" };
                COPYDATAHelper.Instance.Send("", package);
                Assert.Null(NativeWindows.Property(COPYDATAHelper.FindWindow(null, ""), "WM_COPYDATA_DATA"));
            }
        }
    }
}
