/*
 * Reformats VBA source in the VBE: it either normalizes blank lines in the active code pane's
 * module, or re-indents the current procedure, the selected module or every component of the
 * project at four spaces per nesting level. Indent is the entry point: it picks the module and
 * line range by IndentType and hands each range to IndentLines. IndentLines classifies every line
 * by its first word, taken from GetCodePart, and rewrites a line only when its whitespace differs
 * from the target. ArrangeBlankLines works on its own, scanning a module bottom-up and inserting
 * or deleting blank lines. All module access goes through the shared VbaApi.VbeSession instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.Vbe.Interop;

namespace VBAIndenter
{
    /// <summary>
    /// Singleton: the static constructor creates the one instance exposed by Instance, and the
    /// private constructor keeps other code from creating more.
    /// </summary>
    internal class CodeIndenter
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CodeIndenter instance = null;
        internal static CodeIndenter Instance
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

        private CodeIndenter()
        {
        }

        /// <summary>
        /// The static constructor runs before any static member is first used, so Instance is
        /// already set whenever it is read.
        /// </summary>
        static CodeIndenter()
        {
            Instance = new CodeIndenter();
        }

        public int ArrangeBlankLines()
        {
            CodeModule module = VbaApi.VbeSession.Instance.CodePaneModule;
            if (module == null)
                return 0;
            // The count is read before any change and is what the method returns; it does not
            // reflect inserted or deleted lines.
            int lineCount = module.CountOfLines;
            bool insideDirective = false;
            int line = lineCount;
            while (line > 1)
            {
                string current = module[line, 1].Trim();
                string next = module[line + 1, 1].Trim();
                string previous = module[line - 1, 1].Trim();
                // When the current line is the last declaration line and text follows directly, a
                // blank line separates the declarations from the procedures.
                if (line == module.CountOfDeclarationLines && next.Length > 0)
                    module.InsertLines(line + 1, "");
                // Scanning upward, an #End is met before its #If, so the flag is set at #End and
                // cleared at #If; between them it marks lines inside a conditional-compilation
                // block.
                if (current.StartsWith("#End"))
                    insideDirective = true;
                if (current.StartsWith("#If"))
                    insideDirective = false;
                if (current.StartsWith("#End") && !next.StartsWith("#If") && next.Length > 0)
                    module.InsertLines(line + 1, "");
                // Outside directive blocks, an End line directly followed by a ' or REM comment
                // (any case) gets a one-space line after it, which trims to empty like any blank
                // line.
                if (!insideDirective && current.StartsWith("End") && (!next.StartsWith("#If") && (next.StartsWith("REM", StringComparison.OrdinalIgnoreCase) || next.StartsWith("'"))))
                {
                    module.InsertLines(line + 1, " ");
                }
                if (current.Length == 0)
                {
                    // A blank line is deleted when the line above is blank, a # directive, a REM
                    // line or a ' comment, which collapses runs of blank lines and removes gaps
                    // under comments.
                    if (!(previous.Length != 0 && !previous.StartsWith("#") && !previous.StartsWith("REM", StringComparison.OrdinalIgnoreCase)) || previous.StartsWith("'"))
                    {
                        module.DeleteLines(line, 1);
                    }
                    else
                    {
                        // With code above, the blank line survives only when the next line starts
                        // a procedure header; the prefixes are literal, so case and single spacing
                        // must match. Example: "End Sub", "", "Private Sub B()" keeps the blank,
                        // while "x = 1", "", "y = 2" loses it.
                        if (!(next.StartsWith("Sub ") || next.StartsWith("Function ") || next.StartsWith("Property ") || (next.StartsWith("Public Sub ") || next.StartsWith("Public Function ")) || (next.StartsWith("Public Property ") || next.StartsWith("Private Sub ") || next.StartsWith("Private Function ")) || (next.StartsWith("Private Property ") || next.StartsWith("Friend Sub ") || next.StartsWith("Friend Function ")) || (next.StartsWith("Friend Property ") || next.StartsWith("Static Sub ") || next.StartsWith("Static Function ")) || next.StartsWith("Static Property ")))
                        {
                            module.DeleteLines(line, 1);
                        }
                    }
                }
                if (current.Length > 0)
                {
                    // An #If on the next line or an Option statement on this line gets a one-space
                    // separator line inserted after the current line.
                    if (next.StartsWith("#If") || current.StartsWith("Option"))
                    {
                        module.InsertLines(line + 1, " ");
                    }
                    if (!current.StartsWith("#If") && !current.StartsWith("#Else") && !current.StartsWith("REM", StringComparison.OrdinalIgnoreCase))
                    {
                        // Comment lines are skipped, so a comment directly above a procedure
                        // header stays attached to it.
                        bool isCode = !current.StartsWith("'");

                        if (isCode)
                        {
                            // The double negation reduces to "the next line starts any of the
                            // procedure-header prefixes"; a code line directly above a header gets
                            // an empty line inserted between them.
                            if (!(!next.StartsWith("Sub ") && !next.StartsWith("Function ") && !next.StartsWith("Property ") && !next.StartsWith("Public Sub ") && !next.StartsWith("Public Function ") && !next.StartsWith("Public Property ") && !next.StartsWith("Private Sub ") && !next.StartsWith("Private Function ") && !next.StartsWith("Private Property ") && !next.StartsWith("Friend Sub ") && !next.StartsWith("Friend Function ") && !next.StartsWith("Friend Property ") && !next.StartsWith("Static Sub ") && !next.StartsWith("Static Function ")) || next.StartsWith("Static Property "))
                                module.InsertLines(line + 1, "");
                        }
                    }
                }
                line--;
            }
            return lineCount;
        }

        /// <summary>
        /// Returns the number of lines covered. It returns 0 when there is no code pane module or
        /// selected module, when no procedure is found at the cursor, when a directive block can't
        /// be closed, or when an exception occurs.
        /// </summary>
        public int Indent(CodeIndenter.IndentType indentType)
        {
            if (indentType == CodeIndenter.IndentType.BlankLines)
            {
                return this.ArrangeBlankLines();
            }
            else
            {
                int lineCount = 0;
                VBComponents components = null;
                CodeModule module = null;
                VbaApi.VbeSession session = VbaApi.VbeSession.Instance;
                // This check applies to every mode, including Project, so nothing is indented when
                // the session has no code pane module.
                if (VbaApi.VbeSession.Instance.CodePaneModule == null)
                    return 0;
                try
                {
                    switch (indentType)
                    {
                        case IndentType.CurrentProcedure:
                            module = session.SelectedCodeModule;
                            if (module == null)
                                return 0;
                            int startLine;
                            int startColumn;
                            int endLine;
                            int endColumn;
                            // Only the selection's start line is used; the procedure containing it
                            // is the one indented.
                            VbaApi.VbeSession.Instance.CachedCodePane.GetSelection(out startLine, out startColumn, out endLine, out endColumn);
                            vbext_ProcKind procKind;
                            // When procName is null, nothing is indented and lineCount stays 0.
                            string procName = module.get_ProcOfLine(startLine, out procKind);
                            if (procName != null)
                            {
                                int procStartLine = module.get_ProcStartLine(procName, procKind);
                                string codeline;
                                int functionBodyStartLine = module.get_ProcBodyLine(procName, procKind);
                                int procLineCount = module.get_ProcCountLines(procName, procKind);
                                // ProcCountLines counts from ProcStartLine, so this is the
                                // procedure's last line; e.g. a start of 10 with 8 lines ends at
                                // 17.
                                int functionEndLine = procStartLine + procLineCount - 1;
                                int firstDirectiveLine = 0;
                                int directiveDepth = 0;
                                // Lines between ProcStartLine and the declaration line form a
                                // header. It is scanned for #If and #End so the range neither
                                // starts inside a block closed above nor cuts off a block opened
                                // there.
                                if (functionBodyStartLine > procStartLine)
                                {
                                    bool insideDirective = false;
                                    int headerLine = procStartLine;
                                    while (headerLine <= functionBodyStartLine - 1)
                                    {
                                        codeline = module[headerLine, 1];
                                        // Each #End moves the range start to the line after it, so
                                        // after the scan the range begins just after the last #End
                                        // in the header.
                                        if (codeline.Trim().ToLower().StartsWith("#end"))
                                        {
                                            procStartLine = headerLine + 1;
                                            // An #End of a block opened above the header is
                                            // not counted.
                                            if (directiveDepth > 0)
                                                directiveDepth -= 1;
                                            if (directiveDepth == 0)
                                                insideDirective = false;
                                        }
                                        // firstDirectiveLine keeps the outermost #If still open;
                                        // the depth count stops inner blocks from replacing it.
                                        if (codeline.Trim().ToLower().StartsWith("#if"))
                                        {
                                            insideDirective = true;
                                            if (directiveDepth == 0)
                                                firstDirectiveLine = headerLine;
                                            directiveDepth += 1;
                                        }
                                        ++headerLine;
                                    }
                                    // With no #End in the header, the range starts at the original
                                    // ProcStartLine.
                                    functionBodyStartLine = procStartLine;
                                    if (insideDirective)
                                    {
                                        int bodyLine = firstDirectiveLine + 1;
                                        // Balances nested #If/#End If inside the procedure,
                                        // counting from just after the first directive in the
                                        // header, whose depth is 1; the header lines after it are
                                        // counted again here.
                                        directiveDepth = 1;
                                        // Stops one line before functionEndLine, which is the
                                        // procedure's own End line.
                                        while (bodyLine <= functionEndLine - 1)
                                        {
                                            codeline = module[bodyLine, 1];
                                            if (codeline.Trim().ToLower().StartsWith("#if"))
                                                ++directiveDepth;
                                            if (codeline.Trim().ToLower().StartsWith("#end if"))
                                            {
                                                --directiveDepth;
                                                if (directiveDepth == 0)
                                                    insideDirective = false;
                                            }
                                            ++bodyLine;
                                        }
                                    }
                                    // The #If opened in the header is still open at the procedure
                                    // end, so the range is extended to the next line starting
                                    // "#End If"; e.g. with the procedure ending at 28 and that
                                    // line at 30, the range ends at 30.
                                    if (insideDirective)
                                    {
                                        while (true)
                                        {
                                            ++functionEndLine;
                                            // Running past the module's last line means no closing
                                            // #End If exists; the user is told and nothing is
                                            // indented.
                                            if (functionEndLine > module.CountOfLines)
                                            {
                                                MessageBox.Show("Can not found \"#End If\" in the current sub procedure!");
                                                return 0;
                                            }
                                            codeline = module[functionEndLine, 1];
                                            if (codeline.Trim().ToLower().StartsWith("#end if"))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The range is inclusive, so one is added; e.g. 10..17 covers 8
                                // lines.
                                this.IndentLines(module, functionBodyStartLine, functionEndLine);
                                lineCount = functionEndLine - functionBodyStartLine + 1;
                            }
                            break;
                        case IndentType.CurrentModule:
                            module = session.SelectedCodeModule;
                            if (module == null)
                                return 0;
                            // lineCount is read after IndentLines, which may have appended a blank
                            // line, so it can exceed the count before indenting by one.
                            this.IndentLines(module, 1, module.CountOfLines);
                            lineCount = module.CountOfLines;
                            break;
                        case IndentType.Project:
                            components = session.Components;
                            VBComponent component = null;
                            int componentIndex = 1;
                            // Components are indexed from 1; each component's module is indented
                            // and its line count added to the total.
                            while (componentIndex <= components.Count)
                            {
                                // The per-component catch swallows failures, so one module that
                                // can't be read or indented does not stop the rest of the project.
                                try
                                {
                                    component = components.Item(componentIndex);
                                    CodeModule codeModule = component.CodeModule;
                                    if (codeModule != null)
                                    {
                                        this.IndentLines(codeModule, 1, codeModule.CountOfLines);
                                        lineCount += codeModule.CountOfLines;
                                        // Each iteration's COM references are released explicitly
                                        // through VbaApi.OleInterop once the module has been
                                        // processed.
                                        VbaApi.OleInterop.ReleaseComObject(codeModule);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    if (component != null)
                                        VbaApi.OleInterop.ReleaseComObject(component);
                                }
                                ++componentIndex;
                            }
                            break;
                    }
                    return lineCount;
                }
                catch (Exception ex)
                {
                    // Any exception from the procedure or module modes ends here; it is shown to
                    // the user and 0 is returned.
                    MessageBox.Show("Indenter VBE error:" + ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Re-indents lines startLine..endLine (1-based, inclusive) to four spaces per level.
        /// Nesting is tracked by the first word of each line after GetCodePart strips comments and
        /// access modifiers. An empty range returns without touching the module.
        /// </summary>
        private void IndentLines(CodeModule module, int startLine, int endLine)
        {
            if (endLine < startLine)
                return;
            // decreaseBefore lowers lvl before the current line is written, and increaseAfter
            // raises it for the lines that follow; the multi-line flags do the same for runs of
            // continued lines.
            bool increaseAfter = false;
            bool decreaseBefore = false;
            bool directiveProcedure = false;
            bool multiLineCmdStart = false;
            bool multiLineCmdEnd = false;
            bool multiLineCmdLoop = false;
            int lvl = 0;
            // Trace for a module whose last line N holds T: inserting "" at N pushes T to N+1, and
            // inserting T at N gives T, "", T; deleting the last line then leaves T at N and an
            // empty line at N+1. So a trailing blank line is appended unless the trimmed last line
            // has at most one character.
            int lastLine = module.CountOfLines;
            string lastLineText = module[lastLine, 1];
            if (lastLineText.Trim().Length > 1)
            {
                module.InsertLines(module.CountOfLines, "");
                module.InsertLines(module.CountOfLines - 1, lastLineText);
                module.DeleteLines(module.CountOfLines, 1);
            }
            // Lines up to the declaration count belong to the declarations section, where Sub,
            // Function and Property words open no procedure level.
            int countOfDeclarationLines = module.CountOfDeclarationLines;
            bool inDeclarations = false;
            bool isDirective = false;
            // procedureClosed starts true, and selectStarted starts true, so the first Case met is
            // treated as following a Select.
            bool procedureClosed = true;
            bool selectStarted = true;
            int directiveDepth = 0;
            int lineIndex = startLine;
            while (lineIndex <= endLine)
            {
                string secondWord = "";
                isDirective = false;
                string codeline = module[lineIndex, 1];
                inDeclarations = lineIndex <= countOfDeclarationLines;
                string codePart = this.GetCodePart(codeline);
                // Splitting on single spaces makes the first word the text up to the first space;
                // e.g. "End If" gives "End" and "If".
                string[] words = codePart.Split(' ');
                string firstWord = words[0];
                if (words.Length > 1)
                    secondWord = words[1];
                // A second word "As" marks a name followed by its type, so a Type member named
                // like a keyword (e.g. "Next As Long") falls to default instead of changing the
                // level.
                if (secondWord == "As")
                    firstWord = "nokey";
                switch (firstWord)
                {
                    case "Type":
                    case "Enum":
                    case "Do":
                    case "For":
                    case "While":
                    case "With":
                        increaseAfter = true;
                        break;
                    case "Select":
                        increaseAfter = true;
                        selectStarted = true;
                        break;
                    // The first Case after Select goes one level deeper with no decrease. Every
                    // later Case closes the previous Case body and opens its own, so all Cases
                    // print at the same level.
                    case "Case":
                        if (selectStarted)
                        {
                            increaseAfter = true;
                            selectStarted = false;
                        }
                        else
                        {
                            decreaseBefore = true;
                            increaseAfter = true;
                        }
                        break;
                    // Outside declarations a procedure header opens a level. When the previous
                    // procedure was not closed by its End line, the level is lowered first so the
                    // new header does not nest deeper.
                    case "Sub":
                    case "Function":
                    case "Property":
                        if (!inDeclarations)
                        {
                            increaseAfter = true;
                            if (!procedureClosed)
                                decreaseBefore = true;
                            procedureClosed = false;
                            // A header directly under one level of #If sets directiveProcedure,
                            // which later pulls that block's #Else and #End back one level.
                            if (directiveDepth == 1)
                                directiveProcedure = true;
                        }
                        break;
                    // directiveDepth rises here but falls only after the #End line has been
                    // written, at the end of that iteration.
                    case "#If":
                        increaseAfter = true;
                        isDirective = true;
                        directiveDepth += 1;
                        break;
                    case "#Else":
                        decreaseBefore = true;
                        increaseAfter = true;
                        isDirective = true;
                        break;
                    case "#End":
                        decreaseBefore = true;
                        isDirective = true;
                        break;
                    // Only a block If ending in " Then" opens a level; a single-line If with a
                    // statement after Then does not.
                    case "If":
                        if (codePart.EndsWith(" Then"))
                            increaseAfter = true;
                        break;
                    case "Loop":
                    case "Wend":
                    case "Next":
                        decreaseBefore = true;
                        break;
                    case "Else":
                    case "ElseIf":
                        decreaseBefore = true;
                        increaseAfter = true;
                        break;
                    // A codePart of just "End" changes nothing; otherwise the word after End picks
                    // the block that closes.
                    case "End":
                        if (codePart.Length > 3)
                        {
                            string blockWord = codePart.Substring(3).Trim().Split(' ')[0];
                            if (blockWord == "If" || blockWord == "With" || (blockWord == "Select" || blockWord == "Type") || blockWord == "Enum")
                            {
                                decreaseBefore = true;
                                // End Select lowers the level by two in total, undoing both the
                                // Select and the Case levels. For example, Select at 1 puts Case
                                // at 2 and its body at 3, and End Select drops 3 to 1.
                                if (blockWord == "Select")
                                {
                                    lvl -= 1;
                                }
                            }
                            else if (blockWord == "Sub" || blockWord == "Function" || blockWord == "Property")
                            {
                                decreaseBefore = true;
                                procedureClosed = true;
                            }
                        }
                        break;
                    // Lines not starting with a keyword still open a level when they end in
                    // "Then", which covers the last line of a continued If. E.g. "If a And _" at
                    // level L puts "b Then" at L+1, and the +1 for Then and -1 for the ended
                    // continuation leave the body at L+1.
                    default:
                        if (codePart.EndsWith("Then") && !codePart.StartsWith("'")
                            && !codePart.StartsWith("Rem"))
                            increaseAfter = true;
                        break;
                }
                // The first line ending in " _" starts a continuation run; later continued lines
                // don't restart it.
                if (codePart.EndsWith(" _"))
                {
                    if (!multiLineCmdLoop)
                    {
                        multiLineCmdStart = true;
                        multiLineCmdLoop = true;
                    }
                }
                // The first line after a run that doesn't end in " _" ends the run; the level is
                // restored after that line is written.
                if (!codePart.EndsWith(" _") & multiLineCmdLoop)
                {
                    multiLineCmdEnd = true;
                    multiLineCmdLoop = false;
                }
                // The decrease comes before writing, so closing lines such as End If and Loop
                // align with their openers.
                if (decreaseBefore)
                {
                    lvl -= 1;
                    decreaseBefore = false;
                }
                try
                {
                    // A negative level means more closers than openers; the user is shown the line
                    // number and the level restarts at zero.
                    if (lvl < 0)
                    {
                        MessageBox.Show("行号：" + lineIndex.ToString() + "发生缩进错误，请检查代码语句是否符合排版规则！", "错误：", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        lvl = 0;
                    }
                    string trimmed = codeline.Trim();
                    // Above level zero only the leading indentation is compared; at level zero the
                    // line is rewritten trimmed whenever it has leading or trailing whitespace.
                    if (lvl > 0)
                    {
                        // TrimStart with an empty array trims whitespace, so this is the
                        // leading-whitespace length; ReplaceLine runs only when it differs from
                        // the target.
                        int currentIndent = codeline.Length - codeline.TrimStart(new char[0]).Length;
                        // Inside an open procedure, the #Else and #End of a one-level directive
                        // that wrapped the procedure header print one level less. Traced, they
                        // land at the column of their #If, while the headers sit one level deeper.
                        if ((!inDeclarations && !procedureClosed) & isDirective)
                        {
                            if (directiveDepth == 1 & directiveProcedure && (firstWord == "#Else" || firstWord == "#End"))
                            {
                                if ((lvl - 1) * 4 != currentIndent)
                                    module.ReplaceLine(lineIndex, Strings.Space((lvl - 1) * 4) + trimmed);
                            }
                            else if (lvl * 4 != currentIndent)
                                module.ReplaceLine(lineIndex, Strings.Space(lvl * 4) + trimmed);
                        }
                        else if (lvl * 4 != currentIndent)
                            module.ReplaceLine(lineIndex, Strings.Space(lvl * 4) + trimmed);
                    }
                    else if (trimmed.Length != codeline.Length)
                        module.ReplaceLine(lineIndex, trimmed);
                    // Increases apply after writing, so only later lines are affected.
                    if (increaseAfter)
                    {
                        lvl += 1;
                        increaseAfter = false;
                    }
                    if (multiLineCmdStart)
                    {
                        ++lvl;
                        multiLineCmdStart = false;
                    }
                    if (multiLineCmdEnd)
                    {
                        lvl -= 1;
                        multiLineCmdEnd = false;
                    }
                    // Once no directive is open, directiveProcedure is cleared; the depth is
                    // lowered for #End only after that line was written at the old depth.
                    if (directiveDepth <= 0)
                        directiveProcedure = false;
                    if (firstWord == "#End")
                        --directiveDepth;
                }
                catch (Exception ex)
                {
                    // An error on one line is reported and the level resets to zero, but the loop
                    // continues with the next line.
                    MessageBox.Show("代码格式化发生错误:" + ex.Message, "错误：", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    lvl = 0;
                }
                lineIndex = lineIndex + 1;
            }
        }

        /// <summary>
        /// Returns the statement text used to classify a line: trimmed, with any trailing comment
        /// cut, and with leading modifiers stripped. Whole-line comments starting with ' or
        /// upper-case REM come back whole.
        /// </summary>
        private string GetCodePart(string codeline)
        {
            int quoteCount = 0;
            codeline = codeline.Trim();
            if (codeline.StartsWith("'"))
                return codeline;
            if (codeline.StartsWith("REM"))
                return codeline;
            int position = 0;
            while (position < codeline.Length)
            {
                string character = codeline.Substring(position, 1);
                // Counting double quotes tracks string literals, so an apostrophe starts a comment
                // only at an even count. E.g. in x = "it's" ' note the first apostrophe is seen at
                // count 1 and kept, and the second at count 2, giving x = "it's".
                if (character == "\"")
                    quoteCount += 1;
                else if (character == "\'")
                {
                    if (quoteCount % 2 == 0)
                    {
                        codeline = codeline.Substring(0, position).Trim();
                        break;
                    }
                }
                position += 1;
            }
            // Each check removes at most one modifier, case-insensitively, and later checks see
            // earlier results. So "Public Static Sub A" becomes "Sub A", while "Static Public Sub
            // A" becomes "Public Sub A".
            if (codeline.ToLower().StartsWith("public "))
                codeline = codeline.Substring(7).Trim();
            if (codeline.ToLower().StartsWith("private "))
                codeline = codeline.Substring(8).Trim();
            if (codeline.ToLower().StartsWith("friend "))
                codeline = codeline.Substring(7).Trim();
            if (codeline.ToLower().StartsWith("static "))
                codeline = codeline.Substring(7).Trim();

            return codeline;
        }
        /// <summary>
        /// Selects what Indent processes: BlankLines runs ArrangeBlankLines, and the other three
        /// values name the range to re-indent.
        /// </summary>
        internal enum IndentType
        {
            BlankLines = 1,
            CurrentProcedure = 2,
            CurrentModule = 3,
            Project = 4,
        }
    }
}
