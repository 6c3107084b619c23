/*
 * Adds two editor commands for VBA Declare statements. One compares the API declaration at the
 * caret with an ApiDatabase entry. The other rewrites the selected Declare statements into a "#If
 * Win64 Then / #Else / #End If" block. Both get the active pane and module from
 * VbaApi.VbeSession.Instance, join continued lines with StripComment and IsMoreLines, and filter
 * with IsDeclaredStatement. Both build the lower-case lookup key "declare-<lib>-<name>" from
 * GetLibName and GetApiName. Any exception inside either command's try block is caught and shown
 * in a message box rather than passed to the caller.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Vbe.Interop;
namespace VBAIndenter
{
    class IndenterTools
    {
        /// <summary>
        /// Backing field for Instance; it is set by the static constructor and set again to the
        /// same object by Initializer.
        /// </summary>
        private static IndenterTools instance;
        internal static IndenterTools Instance
        {
            get { return IndenterTools.instance; }
            private set { IndenterTools.instance = value; }
        }

        /// <summary>
        /// Set only by Initializer, which rejects null before assigning it.
        /// </summary>
        private VBE vbe;

        /// <summary>
        /// Instance is the single shared instance, created when the class is first used.
        /// </summary>
        static IndenterTools()
        {
            IndenterTools.instance = null;
            // The constructor is private, so this line and nothing else creates an IndenterTools
            // object.
            IndenterTools.Instance = new IndenterTools();
        }
        private IndenterTools()
        {
        }
        /// <summary>
        /// Get some key data from application
        /// </summary>
        /// <param name="vbe"></param>
        public void Initializer(VBE vbe)
        {
            // A null editor object throws before any field changes, so an earlier vbe value stays
            // in place.
            if (vbe == null)
            {
                throw new NullReferenceException();
            }
            this.vbe = vbe;
            // Instance is this instance, which holds the vbe value.
            IndenterTools.Instance = this;
        }

        /// <summary>
        /// Checks the selected API declaration against the database and offers to insert the database's statement.
        /// </summary>
        /// <param name="database"></param>
        public void FN_VBE_ApiPattern(VbaApi.ApiDatabase database)
        {
            var session = VbaApi.VbeSession.Instance;
            CodePane codePane = session.FetchActiveCodePane();
            // With no active code pane the command ends without any message.
            if (codePane == null) return;

            CodeModule mainCodeModule;
            try
            {
                // The code module is the container of the code.
                mainCodeModule = session.SelectedCodeModule;
                if (mainCodeModule == null) return;

                int startLine=0, startColumn=0, endLine = 0, endColumn = 0;
                codePane.GetSelection(out startLine, out startColumn, out endLine, out endColumn);
                if (endLine > startLine && endColumn == 1) endLine--;

                // Only a single statement can be checked, so a selection spanning more than one
                // line is refused with a message.
                if (endLine > startLine)
                {
                    MessageBox.Show("不能选择多行代码!", "友情提示：", MessageBoxButtons.OK);
                    return;
                }

                bool isPtrSafe = false;

                StringBuilder warning = new StringBuilder();//报warning

                string comment = string.Empty;
                string code = string.Empty;

                //find the fist line of  this api,may be multiple lines sytax.
                for (int idx = startLine - 1; idx > 1; idx--)
                {
                    code = mainCodeModule[idx, 1];
                    if (string.IsNullOrEmpty(code))
                    { break; }

                    code = StripComment(code, out comment);

                    if (IsMoreLines(code))
                        startLine--;
                    else 
                        break;
                }

                int firstLine;
                //the first line of the API must be a declare statement
                for (firstLine = startLine; firstLine <= startLine; firstLine++)
                {
                    // The loop runs exactly once, for startLine. A line shorter than 30
                    // characters, or one that IsDeclaredStatement rejects, ends the command
                    // silently; after the break firstLine still equals startLine.
                    code = mainCodeModule[firstLine, 1];

                    if (string.IsNullOrEmpty(code) || code.Length < 30) return;
                    else 
                    {
                        if (IsDeclaredStatement(code)!=true) return;
                        break;
                    }
                }
                code = StripComment(code, out comment);

                while (IsMoreLines(code))
                {
                    firstLine++;
                    var nextLine = mainCodeModule[firstLine, 1];
                    // Joins a continued statement. The trailing "_" is cut and the next line's
                    // code, with its comment removed and trimmed, is appended. For example,
                    // "Declare Function F _" followed by "Lib "x" () As Long" becomes "Declare
                    // Function F Lib "x" () As Long".
                    code = code.Substring(0, code.Length - 1) + StripComment(nextLine, out comment);
                }
                //remove the "_" and the last space.string result started with "Declare " and ended with  ")"
                if (code.EndsWith(" _")) code = code.Substring(0, code.Length - 2);//remove " _"
                //need fixed?if already x64 or not declared
                if (code.ToLower().Contains("ptrsafe"))
                    isPtrSafe = true;
                else isPtrSafe = false;

                //get the prefix,public or private
                var prefix = string.Empty;
                // The prefix is the first word plus a space, for example "Private ". It is put in
                // front of database text, which starts at Declare.
                if (code.ToLower().StartsWith("public ") || code.ToLower().StartsWith("private "))
                { prefix = code.Split(' ')[0] + " "; }


                //get function/subroutin name
                var apiName = GetApiName(code);
                //get x64 function name if available
                if (apiName.EndsWith("64")) apiName = apiName.Substring(0, apiName.Length - 2);

                //get dll libname
                string libName = GetLibName(code);
                //获取 KEY
                var key = "Declare-" + libName + "-" + apiName;

                //原VBAIndenter的模式为：Declare-Kernel32-MessageBeepA

                key = key.ToLower();

                bool found = false;

                string newVBEStatement = string.Empty;
                // Example: "Declare PtrSafe Function MessageBeep64 Lib "user32.dll" (...)" gives
                // name "messagebeep" after the "64" is cut, lib "user32", and key
                // "declare-user32-messagebeep".
                if (database.ApiInfos.ContainsKey(key))
                {
                    var newContent = database.ApiInfos[key];
                    // The PtrSafe text is compared when the source already uses PtrSafe, so a
                    // 64-bit statement is checked against the 64-bit entry and not the 32-bit one.
                    if (isPtrSafe)
                        newVBEStatement = prefix + newContent.VBPtrSafeContents;
                    else
                        newVBEStatement = prefix + newContent.VBContents;

                    // The comparison ignores case and ignores ".dll" just before a closing quote,
                    // so Lib "kernel32.dll" matches Lib "kernel32"; spacing must still match
                    // exactly.
                    if (code.ToLower().Replace(".dll\"", "\"")==  newVBEStatement.ToLower().Replace(".dll\"", "\"") ) 
                        found = true;
                    else
                        found = false;
                    //报告差异
                    if (found)
                        MessageBox.Show("API定义与数据库一致，检查通过!", "友情提示：", MessageBoxButtons.OK);
                    else
                    {
                        bool yes = (MessageBox.Show(
                           "API的定义与数据库不一致!\r\n" +
                           "是否插入数据库中的API定义语句?\r\n" + 
                           "----------------------------------------\r\n" + newVBEStatement, "友情提示：",
                               MessageBoxButtons.YesNo)==  DialogResult.Yes);
                        if (yes) 
                        { 
                            // On Yes, the database statement is inserted above the statement's
                            // first line as a commented-out line starting with an apostrophe; the
                            // original statement is left unchanged.
                            mainCodeModule.InsertLines(startLine, "'" + newVBEStatement);
                        }
                    }
                }
                else
                    MessageBox.Show("数据库中没有此API的定义!", "tips", MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                // Errors from the editor objects or the database lookup end up here instead of
                // reaching the caller.
                MessageBox.Show("Check api declare error:" + ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return;
        }

        /// <summary>
        /// Wraps the selected API declarations in a "#If Win64" block with 64-bit and 32-bit statements.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="isFixOriginalCode"></param>
        public void FN_VBE_ApiPtrsafePattern(VbaApi.ApiDatabase database, bool isFixOriginalCode)
        {
            var session = VbaApi.VbeSession.Instance;
            var codePane = session.FetchActiveCodePane();
            if (codePane == null) return;

            CodeModule mainCodeModule;

            try
            {
                mainCodeModule = session.SelectedCodeModule;
                if (mainCodeModule == null) return;

                //Get the selection in the Visual Basic Editor.
                int startLine, startColumn, endLine, endColumn;
                codePane.GetSelection(out startLine, out startColumn, out endLine, out endColumn);
                if (endLine > startLine && endColumn == 1) endLine--;

                // lstAPI64 holds the text for the Win64 branch and lstAPI32 the text for the #Else
                // branch. An entry may span several lines joined by CRLF.
                List<string> lstAPI64 = new List<string>();

                List<string> lstAPI32 = new List<string>();

                // Collects the 1-based line numbers of every line belonging to a Declare statement
                // in the selection, in ascending order; these lines are removed after the block is
                // inserted.
                List<int> linesToDelete = new List<int>();
                //lines of the current statement, to be deleted after inserting
                List<int> statementLines = new List<int>();//索引从1开始

                bool isPtrSafe = false;
                StringBuilder warning = new StringBuilder();//保存所有为找到Platform Statement的API名称

                string comment = string.Empty;
                string code = string.Empty;

                bool foundDeclare = false;//已找到声明语句
                // Counts the lines before the first Declare, so the block goes in at that Declare
                // rather than at the top of the selection.
                int offset = 0;//第一条声明语句之前的语句数

                //找到当前特别声明语句的第一行，语句可能跨越多行
                for (int idx = startLine - 1; idx > 1; --idx)
                {
                    // Same upward walk as in FN_VBE_ApiPattern: it finds the first line of a
                    // statement continued onto the selection's first line.
                    code = mainCodeModule[idx,1];
                    if (string.IsNullOrEmpty(code))
                    {break;}

                    code = StripComment(code, out comment);

                    if (IsMoreLines(code))
                        startLine--;
                    else 
                        break; 
                }

                int firstLine;
                // The inner while can move firstLine past endLine, so a statement that starts
                // inside the selection is always read in full.
                for (firstLine = startLine; firstLine <= endLine; firstLine++)
                {
                    code = mainCodeModule[firstLine,1];

                    //每行不能少于7个字符
                    if (string.IsNullOrEmpty(code) || code.Length < 7)
                    {
                        // Lines under 7 characters, such as blank lines or "#Else", are skipped;
                        // they add to offset only while no Declare has been found yet.
                        if (!foundDeclare) offset++;
                        continue;
                    }
                    // originalText keeps comments and line breaks, so the untouched statement can
                    // be placed into a branch exactly as written.
                    string originalText = code;
                    code = StripComment(code, out comment);
                    // Only the lines of the current statement are recorded here, and they are
                    // copied to linesToDelete once the statement proves to be a Declare.
                    statementLines.Clear();
                    statementLines.Add(firstLine);
                    while (IsMoreLines(code))//语句含跨行
                    {
                        firstLine++;
                        string nextLine = mainCodeModule[firstLine,1];
                        originalText = originalText + "\r\n" + nextLine;
                        code = code.Substring(0, code.Length - 1) + StripComment(nextLine, out comment);
                        statementLines.Add(firstLine);
                    }

                    //任意非DECLARE函数申明语句，如 Public | Private Function SetMainRange(prm_undo As Boolean) As Boolean
                    if (IsDeclaredStatement(code) == false)
                    {
                        // A non-Declare statement before the first Declare shifts the insertion
                        // point by all of its lines. After the first Declare it is skipped and
                        // stays in the module.
                        if (!foundDeclare) offset += statementLines.Count;
                        continue;
                    }

                    foundDeclare = true;

                    #region Convert

                    //如果在一条语句中存在":"(如Public aa As String:Declare Function aa Lib "user32" (bb As Any) as Long)，提示错误
                    //保证每行语句不被":"分隔成为子语句
                    if (code.Contains(":") && !(code.EndsWith(":")))
                    {
                        // A colon anywhere except at the end stops the whole command before
                        // anything is inserted or deleted, even if earlier statements were already
                        // collected.
                        MessageBox.Show("语句中存在冒号，请移除之后再试!", "友情提示：", MessageBoxButtons.OK);
                        return;
                    }

                    // Lines are queued for deletion only here, after the statement passed the
                    // Declare and colon checks.
                    foreach (int i in statementLines)
                        linesToDelete.Add(i);

                    //判断原语句是x32的还是x64的语句
                    if (code.ToLower().Contains("ptrsafe")) { isPtrSafe = true; }
                    else { isPtrSafe = false; }

                    //找出突出的部分：funcion的名字，去除掉x64
                    string apiName = GetApiName(code);
                    if (apiName.EndsWith("64")) apiName = apiName.Substring(0, apiName.Length - 2);

                    //获得函数所在的lib名字
                    string libName = GetLibName(code);

                    //获取 KEY
                    string key = "Declare-" + libName + "-" + apiName;

                    //原VBAIndenter的模式为：Declare-Kernel32-MessageBeepA

                    key = key.ToLower();

                    string prefix = string.Empty;
                    //public/private/...
                    if (code.ToLower().StartsWith("public ") || code.ToLower().StartsWith("private "))
                        prefix = code.Split(' ')[0] + " ";

                    // With isFixOriginalCode false, the original text goes into its own branch
                    // (Win64 for PtrSafe, #Else otherwise) and the database text fills the other
                    // branch. With it true, database text fills both branches, and the original is
                    // used in its own branch when the database has nothing for it. Every gap is
                    // added to warning.
                    if (isPtrSafe)
                    {
                        if (isFixOriginalCode == false) 
                            lstAPI64.Add(originalText);
                        if (database.ApiInfos.ContainsKey(key))
                        {
                            if (isFixOriginalCode)
                            {
                                if (database.ApiInfos[key].VBPtrSafeContents != null && database.ApiInfos[key].VBPtrSafeContents.Length > 0)
                                    lstAPI64.Add(prefix + database.ApiInfos[key].VBPtrSafeContents);
                                else
                                {
                                    lstAPI64.Add(originalText);
                                    warning.AppendFormat("数据库中没有找到API:{0}的64位定义！\r\n", apiName);
                                }
                            }
                            if (database.ApiInfos[key].VBContents != null && database.ApiInfos[key].VBContents.Length > 0)
                                lstAPI32.Add(prefix + database.ApiInfos[key].VBContents);
                            else
                                warning.AppendFormat("数据库中没有找到API:{0}的定义！\r\n", apiName);
                        }
                        else
                        {
                            if (isFixOriginalCode) lstAPI64.Add(originalText);
                            warning.AppendFormat("数据库中没有找到API:{0}的定义！\r\n", apiName);
                        }
                    }
                    else
                    {
                        if (isFixOriginalCode == false)
                            lstAPI32.Add(originalText);
                        if (database.ApiInfos.ContainsKey(key))
                        {
                            if (isFixOriginalCode)
                            {
                                if (database.ApiInfos[key].VBContents != null && database.ApiInfos[key].VBContents.Length > 0)
                                    lstAPI32.Add(prefix + database.ApiInfos[key].VBContents);
                                else
                                {
                                    lstAPI32.Add(originalText);
                                    warning.AppendFormat("数据库中没有找到API:{0}的定义！\r\n", apiName);
                                }
                            }
                            // An entry without 64-bit text leaves the Win64 branch without it, and
                            // the warning says so.
                            if (database.ApiInfos[key].VBPtrSafeContents != null && database.ApiInfos[key].VBPtrSafeContents.Length > 0)
                                lstAPI64.Add(prefix + database.ApiInfos[key].VBPtrSafeContents);
                            else
                                warning.AppendFormat("数据库中没有找到API:{0}的64位定义！\r\n", apiName);
                        }
                        else
                        {
                            if (isFixOriginalCode) lstAPI32.Add(originalText);
                            warning.AppendFormat("数据库中没有找到API:{0}的定义！\r\n", apiName);
                        }
                    }

                    #endregion
                }//for离开

                //在第一条声明语句之前插入条件编译块，然后删除原语句
                if (lstAPI64.Count > 0 || lstAPI32.Count > 0)
                {
                    // startLine + offset is the first Declare line. Inserting there pushes the
                    // original statements down below the new block.
                    var insertPos = startLine + offset;
                    mainCodeModule.InsertLines(insertPos, "#If Win64 Then");

                    insertPos++;
                    foreach (var s in lstAPI64)
                    {
                        // Each entry is split on CRLF and indented by four spaces; empty pieces
                        // are dropped.
                        foreach (string line in s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            mainCodeModule.InsertLines(insertPos, "    " + line);
                            ++insertPos;
                        }
                    }

                    mainCodeModule.InsertLines(insertPos,"#Else");
                    ++insertPos;

                    foreach (var s in lstAPI32)
                    {
                        foreach (string line in s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            mainCodeModule.InsertLines(insertPos, "    " + line);
                            ++insertPos;
                        }
                    }

                    mainCodeModule.InsertLines(insertPos,"#End If");
                    ++insertPos;

                    // A blank line separates the block from the original lines below it, which are
                    // deleted next.
                    mainCodeModule.InsertLines(insertPos, "");
                    ++insertPos;

                    // Puts the caret on the "#If Win64 Then" line.
                    VbaApi.VbeSession.Instance.FetchActiveCodePane().SetSelection(startLine + offset, 1, startLine + offset, 1);

                    int[] arr = linesToDelete.ToArray();
                    foreach (int line in arr.Reverse())
                        mainCodeModule.DeleteLines(insertPos + line - startLine - offset, 1);
                }
                //报告差异
                if (warning.Length > 0)
                {
                    // Warnings are shown once, after the code has been changed, and list every API
                    // that lacked a definition.
                    warning.Append("\r\n\r\n如果你知道如何定义它，可以联系作者，以便在新版中加入数据库。\r\n");
                    MessageBox.Show(warning.ToString(), "友情提示：", MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                // An exception after some InsertLines calls leaves those inserted lines in place.
                MessageBox.Show("Convert2Ptrsafe error:" + ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }



        #region util function

        /// <summary>
        /// Remove comments of current line,return the trimmed code part
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private string StripComment(string line, out string comment)
        {
            //in the quotation ,the "'" should be ignored
            //eg.Public Declare Function SHGetPathFromIDListA Lib "shell32" (ByVal pidl As Long, ByVal pszPath As String) As Long'dd
            bool inDoubleQuotes = false;
            // On return, comment holds the text from the apostrophe to the end, apostrophe
            // included, or "" when the line has no comment.
            comment = "";
            int counter = 0;
            while (counter < line.Length)
            {
                if (!inDoubleQuotes)
                {
                    if (line[counter] == '\'')
                    {
                        // An apostrophe outside a quoted string starts the comment unless a
                        // backslash comes just before it; the code part is cut there.
                        if (counter == 0 || line[counter - 1] != '\\')
                        {
                            comment = line.Substring(counter, line.Length - counter);
                            line = line.Substring(0, counter);
                            break;
                        }
                    }
                    else if (line[counter] == '"')
                    {
                        //when encountered start of quote we search for end of quote
                        if (counter > 0 && line[counter - 1] != '\\')
                            inDoubleQuotes = true;
                    }
                }
                else if (line[counter] == '"' && counter > 0 && line[counter - 1] != '\\')
                {
                    // A closing quote ends the string. A doubled quote inside a VBA string closes
                    // and then reopens it, so the scan is still inside the string afterwards.
                    inDoubleQuotes = false;
                }
                ++counter;
            }

            // Both ends are trimmed, so IsMoreLines sees a continuation "_" at the very end even
            // when the line had trailing spaces or a comment.
            return line.Trim();
        }
        
        /// <summary>
        /// Is there line continuation character "_" at end of current line?
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool IsMoreLines(string line)
        {
            // Returns true only when the text, already trimmed by StripComment, ends in "_".
            if (line.Length == 0) { return false; }
            return line.EndsWith("_");
        }

        /// <summary>
        /// Found "Declare" "Sub" And "Function"?
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool IsDeclaredStatement(string line)
        {
            // Works on the lower-case text. "Private Declare PtrSafe Sub Sleep Lib ..." passes,
            // while "Declare" without a following " sub " or " function " fails; the words may
            // appear anywhere in the text.
            line = line.ToLower();
            if (line.Contains("declare "))
            {
                if (!(line.Contains(" sub ") || line.Contains(" function ")))//only is dklare string...without *sub*or*function*
                    return false;
                else
                    return true;
            }
            else 
                return false;
        }

        /// <summary>
        /// Found libName for key.
        /// </summary>
        /// <param name="declareStatement"></param>
        /// <returns></returns>
        private string GetLibName(string declareStatement)
        {
            int startIndex, endIndex;
            string libname;

            // Example: "Declare Function GetTickCount Lib "kernel32.dll" () As Long" gives the
            // text between " lib " and "(" as a quoted name with a trailing space. Quotes are
            // removed and the text trimmed to "kernel32.dll", then ".dll" is cut, leaving
            // "kernel32".
            startIndex = declareStatement.ToLower().IndexOf(" lib ");
            if (startIndex == 0) return string.Empty;

            startIndex = startIndex + " lib ".Length;
            endIndex = 0;
            //strip lin deinfation:Declare PtrSafe Function SHGetPathFromIDListA Lib "shell32" (ByVal pidl As Long, ByVal pszPath As String) As Long
            if (declareStatement.ToLower().Contains(" alias "))
            {
                // With an Alias clause, the library name ends at " alias " instead of at the
                // opening parenthesis; endIndex is a length measured from startIndex, not a
                // position.
                endIndex = declareStatement.ToLower().IndexOf(" alias ") - startIndex;
            }
            else
            {
                endIndex = declareStatement.ToLower().IndexOf("(", startIndex) - startIndex;
            }

            // The result is always lower case, which matches the lower-cased key that the callers
            // build.
            libname = declareStatement.ToLower().Substring(startIndex, endIndex).Replace("\"", "").Trim();//no " exists!
            if (libname.EndsWith(".dll")) libname = libname.Substring(0, libname.Length - 4);
            return libname;
        }

        /// <summary>
        /// Found functionName for key.
        /// </summary>
        /// <param name="declareStatement"></param>
        /// <returns></returns>
        private string GetApiName(string declareStatement)
        {
            //Declare PtrSafe Function SHGetPathFromIDListA Lib "shell32" (ByVal pidl As Long, ByVal pszPath As String) As Long 

            int StartIndex = 0;
            int EndIndex = 0;
            // Uses the first "function" found after index 0, otherwise the first "sub", and starts
            // one character past the word to skip the space after it.
            if (declareStatement.ToLower().IndexOf("function") > 0)
            {
                StartIndex = declareStatement.ToLower().IndexOf("function") + "function".Length + 1; //跳过funtion
            }
            else if (declareStatement.ToLower().IndexOf("sub") > 0)
            {
                StartIndex = declareStatement.ToLower().IndexOf("sub") + "sub".Length + 1;
            }

            // Example: "Declare PtrSafe Function SHGetPathFromIDListA Lib ..." returns
            // "shgetpathfromidlista". When " lib " is missing or comes before the start, the
            // length is not positive and "" is returned.
            EndIndex = declareStatement.ToLower().IndexOf(" lib ") - StartIndex;
            if (EndIndex > 0)
            {
                return declareStatement.ToLower().Substring(StartIndex, EndIndex).Trim();
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
