// Stand-in for the VBA editor: code modules and code panes, held in memory. Every answer is
// computed from the module's own lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Vbe.Interop;

namespace VbeHost
{
    public class Module : CodeModule
    {
        private static readonly Regex Header = new Regex(@"^\s*(?:(?:Public|Private|Friend)\s+)?(?:Static\s+)?(Sub|Function|Property\s+(Get|Let|Set))\s+(\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex Footer = new Regex(@"^\s*End\s+(Sub|Function|Property)\b", RegexOptions.IgnoreCase);

        private readonly List<string> lines = new List<string>();

        public Module(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string this[int StartLine, int Count]
        {
            get
            {
                var taken = lines.Skip(Math.Max(StartLine, 1) - 1).Take(StartLine < 1 ? 0 : Count);
                return string.Join("\r\n", taken);
            }
        }

        public int CountOfLines
        {
            get { return lines.Count; }
        }

        public void AddFromString(string String)
        {
            var procedures = Procedures();
            InsertLines(procedures.Count > 0 ? CountOfDeclarationLines + 1 : lines.Count + 1, String);
        }

        public void InsertLines(int Line, string String)
        {
            lines.InsertRange(Math.Min(Math.Max(Line, 1), lines.Count + 1) - 1, Regex.Split(String, "\r\n|\r|\n"));
        }

        public void DeleteLines(int StartLine, int Count = 1)
        {
            lines.RemoveRange(StartLine - 1, Count);
        }

        public void ReplaceLine(int Line, string String)
        {
            lines.RemoveAt(Line - 1);
            InsertLines(Line, String);
        }

        /// <summary>
        /// The declarations end at the last line before the first procedure that is neither blank
        /// nor a comment.
        /// </summary>
        public int CountOfDeclarationLines
        {
            get
            {
                var procedures = Procedures();
                int line = procedures.Count > 0 ? procedures[0].Body - 1 : lines.Count;
                while (line > 0 && (lines[line - 1].Trim().Length == 0 || lines[line - 1].TrimStart().StartsWith("'")))
                    line--;
                return line;
            }
        }

        public string get_ProcOfLine(int Line, out vbext_ProcKind ProcKind)
        {
            ProcKind = vbext_ProcKind.vbext_pk_Proc;
            var procedures = Procedures();
            if (Line <= CountOfDeclarationLines || procedures.Count == 0)
                return null;
            var procedure = procedures.FirstOrDefault(p => Line <= p.End) ?? procedures.Last();
            ProcKind = procedure.Kind;
            return procedure.Name;
        }

        public int get_ProcStartLine(string ProcName, vbext_ProcKind ProcKind)
        {
            var procedures = Procedures();
            int index = procedures.IndexOf(Find(procedures, ProcName, ProcKind));
            return index == 0 ? CountOfDeclarationLines + 1 : procedures[index - 1].End + 1;
        }

        public int get_ProcBodyLine(string ProcName, vbext_ProcKind ProcKind)
        {
            return Find(Procedures(), ProcName, ProcKind).Body;
        }

        public int get_ProcCountLines(string ProcName, vbext_ProcKind ProcKind)
        {
            return Find(Procedures(), ProcName, ProcKind).End - get_ProcStartLine(ProcName, ProcKind) + 1;
        }

        private static Procedure Find(List<Procedure> procedures, string name, vbext_ProcKind kind)
        {
            var procedure = procedures.FirstOrDefault(p => p.Is(name, kind));
            if (procedure == null)
                throw new ArgumentException("Sub or Function not defined: " + name);
            return procedure;
        }

        private class Procedure
        {
            public string Name;
            public vbext_ProcKind Kind;
            public int Body;
            public int End;

            public bool Is(string name, vbext_ProcKind kind)
            {
                return string.Equals(Name, name, StringComparison.OrdinalIgnoreCase) && Kind == kind;
            }
        }

        /// <summary>
        /// Each procedure runs from its header to its End line; a second header before the End
        /// (as in a header written twice under #If and #Else) belongs to the same procedure.
        /// </summary>
        private List<Procedure> Procedures()
        {
            var procedures = new List<Procedure>();
            Procedure open = null;
            for (int i = 0; i < lines.Count; i++)
            {
                Match match;
                if (open == null && !lines[i].TrimStart().StartsWith("'") && (match = Header.Match(lines[i])).Success)
                {
                    var kind = match.Groups[2].Success
                        ? (vbext_ProcKind)Enum.Parse(typeof(vbext_ProcKind), "vbext_pk_" + char.ToUpper(match.Groups[2].Value[0]) + match.Groups[2].Value.Substring(1).ToLower())
                        : vbext_ProcKind.vbext_pk_Proc;
                    open = new Procedure { Name = match.Groups[3].Value, Kind = kind, Body = i + 1, End = lines.Count };
                    procedures.Add(open);
                }
                else if (open != null && Footer.IsMatch(lines[i]))
                {
                    open.End = i + 1;
                    open = null;
                }
            }
            return procedures;
        }
    }

    public class Pane : CodePane
    {
        private int startLine = 1, startColumn = 1, endLine = 1, endColumn = 1;

        public Pane(Module module)
        {
            CodeModule = module;
        }

        public CodeModule CodeModule { get; private set; }

        public void GetSelection(out int StartLine, out int StartColumn, out int EndLine, out int EndColumn)
        {
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
        }

        public void SetSelection(int StartLine, int StartColumn, int EndLine, int EndColumn)
        {
            startLine = StartLine;
            startColumn = StartColumn;
            endLine = EndLine;
            endColumn = EndColumn;
        }
    }
}
