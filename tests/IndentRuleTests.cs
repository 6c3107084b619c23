using Xunit;

namespace VBAIndenter.Tests
{
    /// <summary>
    /// The rules that indenting and arranging blank lines rest on.
    /// </summary>
    public class IndentRuleTests
    {
        [Fact]
        public void SelectCaseContinuationsCommentsAndQuotesGetTheirLevels()
        {
            using (var session = new Session("Sub A(ByVal s As String)", "Select Case s", "Case \"a\"", "x = \"it's ' no comment\" ' Then", "Case Else",
                "MsgBox \"a\" & _", "\"b\" & _", "\"c\"", "End Select", "If s = \"x\" Then ' comment", "y = 1", "End If", "' a comment ending in Then", "End Sub"))
            {
                session.Click("Indent Module");
                Assert.Equal(new[]
                {
                    "Sub A(ByVal s As String)",
                    "    Select Case s",
                    "        Case \"a\"",
                    "            x = \"it's ' no comment\" ' Then",
                    "        Case Else",
                    "            MsgBox \"a\" & _",
                    "                \"b\" & _",
                    "                \"c\"",
                    "    End Select",
                    "    If s = \"x\" Then ' comment",
                    "        y = 1",
                    "    End If",
                    "    ' a comment ending in Then",
                    "End Sub",
                    "",
                }, session.Lines());
            }
        }

        [Fact]
        public void DirectivesAroundAProcedureHeaderLineUpWithTheirIf()
        {
            using (var session = new Session("Sub A()", "End Sub", "#If Win64 Then", "Sub B(ByVal p As LongPtr)", "#Else", "Sub B(ByVal p As Long)", "#End If", "x = 1", "End Sub"))
            {
                session.Select(8);
                session.Click("Indent Procedure");
                Assert.Equal(new[] { "Sub A()", "End Sub", "#If Win64 Then", "    Sub B(ByVal p As LongPtr)", "#Else", "    Sub B(ByVal p As Long)", "#End If", "    x = 1", "End Sub", "" }, session.Lines());
            }
        }

        [Fact]
        public void AHeaderDirectiveWithoutEndIfIsReportedAndNothingIndented()
        {
            string[] code = { "Sub A()", "End Sub", "#If Win64 Then", "Sub B()", "x = 1", "End Sub" };
            using (var session = new Session(code))
            {
                session.Select(5);
                var dialogs = session.ClickAnswering("Indent Procedure", "OK");
                Assert.Contains("Can not found \"#End If\"", Assert.Single(dialogs));
                Assert.Equal(code, session.Lines());
            }
        }

        [Fact]
        public void AnUnbalancedEndIsReportedWithItsLineAndIndentingGoesOn()
        {
            using (var session = new Session("Sub A()", "x = 1", "End If", "End Sub", "Sub B()", "y = 2", "End Sub"))
            {
                var dialogs = session.ClickAnswering("Indent Module", "OK");
                Assert.Contains("行号：4发生缩进错误", Assert.Single(dialogs));
                Assert.Equal(new[] { "Sub A()", "    x = 1", "End If", "End Sub", "Sub B()", "    y = 2", "End Sub", "" }, session.Lines());
            }
        }

        [Fact]
        public void BlankLinesFollowDirectivesOptionsAndEndsButNotComments()
        {
            using (var session = new Session("' header", "Option Explicit", "#If Win64 Then", "Dim b As LongPtr", "#End If", "Dim a As Long", "", "Sub A()", "End Sub", "' after A", "",
                "Sub B()", "End Sub"))
            {
                session.Click("Arrange Blank Lines");
                Assert.Equal(new[] { "' header", "Option Explicit", " ", "#If Win64 Then", "Dim b As LongPtr", "#End If", "", "Dim a As Long", "", "Sub A()", "End Sub", " ", "' after A", "Sub B()", "End Sub" }, session.Lines());
            }
        }
    }
}
