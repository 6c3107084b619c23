using System.Collections.Generic;
using System.Linq;
using VbaApi;
using Xunit;

namespace VBAIndenter.Tests
{
    /// <summary>
    /// The rules that the API database, the check, the PtrSafe conversion and the viewer rest on.
    /// </summary>
    public class ApiRuleTests
    {
        [Fact]
        public void ThePlainAndPtrSafeFilesMergeIntoOneEntryPerKey()
        {
            using (new Session())
            {
                var infos = ApiDatabase.Instance.ApiInfos;
                var point = infos["declare-user32-windowfrompoint"];
                Assert.True(point.HaveWin64Else);
                Assert.Equal("x86,x64,x64-32,", point.DataOrigin);
                Assert.EndsWith("(ByVal Point As LongLong) As LongPtr", point.VBPtrSafeContents);
                Assert.EndsWith("(ByVal xPoint As Long, ByVal yPoint As Long) As LongPtr", point.VBPtrSafeWin32Contents);
                Assert.Equal("user32", infos["declare-user32-messagebox"].libname);
                Assert.True(infos["declare-user32-messagebox"].x64ok);
                Assert.Contains("GetTickCount64", infos["declare-kernel32-gettickcount"].VBPtrSafeContents);
                Assert.Equal("Const WM_COPYDATA = &H4A", infos["constants-wm_copydata"].VBContents);
                Assert.Equal("Type RECT\r\n        Left As Long\r\n        Top As Long\r\n        Right As Long\r\n        Bottom As Long\r\nEnd Type", infos["type-rect"].VBContents);
            }
        }

        [Fact]
        public void LoadingAFileAgainReportsItsEntriesAsDuplicatesAndThePlainFileFillsPtrSafeEntries()
        {
            using (new Session())
            {
                var database = ApiDatabase.Instance;
                var loaded = database.ApiInfos;
                try
                {
                    database.AccumulatedText = "";
                    database.LoadResource("Win32API_PtrSafe.txt");
                    database.LoadApiInfos(new Dictionary<string, WVBAIndenter.ApiData.TxtApiInfo>());
                    database.InitializeApiInfos();
                    Assert.Contains("PtrSafe declare-user32-getparent 重复", database.AccumulatedText);
                    Assert.Contains("PtrSafe Type type-rect重复", database.AccumulatedText);
                    // The plain file after the PtrSafe file fills the same entries, and a second
                    // time it finds a Const and a Type that are the same as stored.
                    database.AccumulatedText = "";
                    database.LoadResource("Win32API.txt");
                    database.InitializeApiInfos();
                    Assert.Equal("", database.AccumulatedText);
                    Assert.Equal("Const WM_COPYDATA = &H4A", database.ApiInfos["constants-wm_copydata"].VBContents);
                    Assert.Equal(loaded["type-rect"].VBContents, database.ApiInfos["type-rect"].VBContents);
                    database.InitializeApiInfos();
                    Assert.Contains("constants-wm_copydata 重复", database.AccumulatedText);
                    Assert.Contains("Type type-rect 重复", database.AccumulatedText);
                    Assert.DoesNotContain("签名不同", database.AccumulatedText);
                    Assert.Equal(loaded["type-rect"].VBContents, database.ApiInfos["type-rect"].VBContents);
                }
                finally
                {
                    database.ApiInfos = loaded;
                }
            }
        }

        [Fact]
        public void TheCheckPassesAMatchRefusesSeveralLinesAndReportsAnUnknownApi()
        {
            using (var session = new Session("Declare Function FooBar Lib \"user32\" Alias \"FooBar\" (ByVal h As Long) As Long",
                "Public Declare Function GetParent Lib \"user32.dll\" Alias \"GetParent\" (ByVal hwnd As Long) As Long"))
            {
                session.Select(2);
                Assert.Contains("检查通过", Assert.Single(session.ClickAnswering("Check API Declaration", "OK")));
                session.Select(1);
                Assert.Contains("数据库中没有此API的定义", Assert.Single(session.ClickAnswering("Check API Declaration", "OK")));
                session.Select(1, 1, 2, 5);
                Assert.Contains("不能选择多行代码", Assert.Single(session.ClickAnswering("Check API Declaration", "OK")));
                Assert.Equal(2, session.Lines().Length);
            }
        }

        [Fact]
        public void SeveralDeclarationsConvertTogetherAndAnUnknownOneIsReported()
        {
            using (var session = new Session("Option Explicit",
                "Private Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long",
                "Private Declare Function FindWindow Lib \"user32\" Alias \"FindWindowA\" (ByVal lpClassName As String, _",
                "    ByVal lpWindowName As String) As Long",
                "Declare Function NotThere Lib \"foo\" Alias \"NotThere\" () As Long"))
            {
                session.Select(1, 1, 5, 10);
                var dialogs = session.ClickAnswering("Convert to PtrSafe", "OK");
                Assert.Contains("数据库中没有找到API:notthere的定义", Assert.Single(dialogs));
                Assert.Equal(new[]
                {
                    "Option Explicit",
                    "#If Win64 Then",
                    "    Private Declare PtrSafe Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As LongPtr) As LongPtr",
                    "    Private Declare PtrSafe Function FindWindow Lib \"user32\" Alias \"FindWindowA\" (ByVal lpClassName As String, ByVal lpWindowName As String) As LongPtr",
                    "#Else",
                    "    Private Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long",
                    "    Private Declare Function FindWindow Lib \"user32\" Alias \"FindWindowA\" (ByVal lpClassName As String, _",
                    "        ByVal lpWindowName As String) As Long",
                    "    Declare Function NotThere Lib \"foo\" Alias \"NotThere\" () As Long",
                    "#End If",
                    "",
                }, session.Lines());
                int line, column;
                session.Editor.ActiveCodePane.GetSelection(out line, out column, out _, out _);
                Assert.Equal(2, line);
            }
        }

        [Fact]
        public void AStatementOfSeveralLinesBeforeTheDeclarationsStaysWholeAndAMissingTextIsReported()
        {
            using (var session = new Session("Const S As String = \"abc\" & _", "    \"def\"",
                "Private Declare Function GetWindowLong Lib \"user32\" Alias \"GetWindowLongA\" (ByVal hwnd As Long, ByVal nIndex As Long) As Long",
                "Declare PtrSafe Function GetWindowLongPtr Lib \"user32\" Alias \"GetWindowLongPtrA\" (ByVal hwnd As LongPtr, ByVal nIndex As Long) As LongPtr"))
            {
                session.Select(1, 1, 4, 10);
                string dialog = Assert.Single(session.ClickAnswering("Convert to PtrSafe", "OK"));
                Assert.Contains("数据库中没有找到API:getwindowlong的64位定义", dialog);
                Assert.Contains("数据库中没有找到API:getwindowlongptr的定义", dialog);
                Assert.Equal(new[]
                {
                    "Const S As String = \"abc\" & _",
                    "    \"def\"",
                    "#If Win64 Then",
                    "    Declare PtrSafe Function GetWindowLongPtr Lib \"user32\" Alias \"GetWindowLongPtrA\" (ByVal hwnd As LongPtr, ByVal nIndex As Long) As LongPtr",
                    "#Else",
                    "    Private Declare Function GetWindowLong Lib \"user32\" Alias \"GetWindowLongA\" (ByVal hwnd As Long, ByVal nIndex As Long) As Long",
                    "#End If",
                    "",
                }, session.Lines());
            }
        }

        [Fact]
        public void AStatementWithAColonIsNotConverted()
        {
            string[] code = { "Dim a As Long: Declare Function GetParent Lib \"user32\" Alias \"GetParent\" (ByVal hwnd As Long) As Long" };
            using (var session = new Session(code))
            {
                Assert.Contains("语句中存在冒号", Assert.Single(session.ClickAnswering("Convert to PtrSafe", "OK")));
                Assert.Equal(code, session.Lines());
            }
        }

        [Fact]
        public void TheViewerFiltersByKindAndKeepsItsResultsOnAnEmptySearch()
        {
            using (var session = new Session())
            {
                session.Click("API Viewer");
                var viewer = (APIViewerHost)session.Editor.WindowList.ToolWindows.Single().Form.Controls[0];
                Assert.Equal(new[] { "GetWindowRect - user32", "GetClientRect - user32" }, Viewer.Search(viewer, "Declare", "rect"));
                Assert.Equal(new[] { "RECT" }, Viewer.Search(viewer, "Type", "rect"));
                Assert.Equal(new[] { "WM_SETTEXT", "WM_CLOSE", "WM_COPYDATA" }, Viewer.Search(viewer, "Const", "wm_"));
                Assert.Equal("Const WM_COPYDATA = &H4A\n\n", Viewer.Show(viewer, 2));
                Assert.Equal(3, Viewer.Search(viewer, "Declare", "   ").Length);
            }
        }
    }
}
