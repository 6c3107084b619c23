/*
 * Reads the VB6 API text files embedded in the assembly and turns their Declare, Const and Type
 * definitions into one dictionary keyed by kind and name. It then sorts that dictionary into three
 * collections keyed by name. LoadResource must run first: it picks the resource, splits it into
 * lines and sets plain or PtrSafe mode. InitializeApiInfos or LoadApiInfos then parses those
 * lines. Loading the other file and parsing again into the same dictionary merges plain and
 * PtrSafe texts into shared entries. BuildApiCollections runs last. Duplicate and mismatch notes
 * pile up in AccumulatedText, and all callers share one instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using ApiModel = WVBAIndenter.ApiData;


namespace VbaApi
{
    /// <summary>
    /// 处理嵌入资源中的VB6官方API文本文件（普通版本和PtrSafe版本）。
    /// 这个部分完成的功能就是从这些文件里面读内容
    /// </summary>
    internal class ApiDatabase
    {
        /// <summary>
        /// Holds the lines of the last loaded resource, split on CRLF with blank lines dropped. It
        /// is null until LoadResource runs, and parsing does nothing while it is null.
        /// </summary>
        private string[] sourceLines = null;

        /// <summary>
        /// Holds the notes about duplicates and differing signatures from every parse. Nothing in
        /// this class clears it, so notes from both files pile up.
        /// </summary>
        private string accumulatedText;
        public string AccumulatedText { get { return accumulatedText; }set { accumulatedText = value; } }

        /// <summary>
        /// Keys are lowercased and formed as "declare-lib-name", "constants-name" or "type-name".
        /// The same item read from the plain file and from the PtrSafe file therefore lands in one
        /// entry, whose fields hold both texts.
        /// </summary>
        private Dictionary<string, ApiModel.TxtApiInfo> apiInfos;
        public Dictionary<string, ApiModel.TxtApiInfo> ApiInfos { get { return apiInfos; } set { apiInfos = value; } }

        private Dictionary<string, ApiModel.APIFunction> apiFunctions;
        public Dictionary<string, ApiModel.APIFunction> ApiFunctions { get { return apiFunctions; } set { apiFunctions = value; } }

        private Dictionary<string, ApiModel.Types> typeDefinitions;
        public Dictionary<string, ApiModel.Types> TypeDefinitions { get { return typeDefinitions; } set { typeDefinitions = value; } }

        private Dictionary<string, ApiModel.Constants> constantDefinitions;
        public Dictionary<string, ApiModel.Constants> ConstantDefinitions { get { return constantDefinitions; } set { constantDefinitions = value; } }

        /// <summary>
        /// Set by each LoadResource call that gets a non-empty name. It decides which word
        /// positions are read from a Declare or Const line and which text field of an entry gets
        /// filled.
        /// </summary>
        private bool isPtrSafeResource = false;            //处理txt文件的时候，区分txt文件是x64还是x86的
        private static ApiDatabase instance = null;
        internal static ApiDatabase Instance { get { return instance; } private set { instance = value; } }

        internal bool isDataLoaded = false;

        private ApiDatabase() { }
        static ApiDatabase()
        {
            instance = new ApiDatabase();
        }

        //读取txt文件，并且今后的过程中x86和x64可以切换。
        public void LoadResource(string resourcename)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();     //读取嵌入资源：文件属性的“生成操作”设为“嵌入的资源”
            // Resource names are prefixed with the assembly's file name without its extension. A
            // name starting with '.' is appended directly; otherwise a dot is inserted, so
            // "Win32API.txt" in "VbaApi.dll" becomes "VbaApi.Win32API.txt".
            string assemblyName = Path.GetFileNameWithoutExtension(assembly.Location);
            string resourceText = string.Empty;
            if(!string.IsNullOrEmpty(resourcename))
            {
                System.Text.StringBuilder resourceFullName = new System.Text.StringBuilder();
                if (resourcename[0] == '.')
                    resourceFullName.Append(assemblyName + resourcename);  //ResourceName：资源代名
                else
                    resourceFullName.Append(assemblyName + "."+ resourcename);  //ResourceName：资源代名
                // GetManifestResourceStream gives null for a name that is not embedded, and that
                // case is handled inside the using block.
                using (Stream resourceStream = assembly.GetManifestResourceStream(resourceFullName.ToString()))
                {
                    // A missing resource leaves the text empty, so sourceLines becomes an
                    // empty array rather than null.
                    if (resourceStream != null) { using (StreamReader sr = new StreamReader(resourceStream)) { resourceText = sr.ReadToEnd(); } }  // StreamReader几乎可以读出所有编码类型的文本，并不局限于 Unicode 格式
                }
                // The flag changes only when a name is given. An empty name keeps the previous
                // mode but still empties sourceLines.
                if (resourcename.ToUpper().Contains("PTRSAFE"))
                    isPtrSafeResource = true;
                else
                    isPtrSafeResource = false;
            }
            // Only CRLF splits lines, so text with bare LF endings would stay one long line.
            // Dropping empty entries keeps blank lines away from the parser.
            sourceLines = resourceText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        }

        //基于VB6.0API官方的txt文件，构造包含全部信息的API+Type+Constants字典
        public void InitializeApiInfos()
        {
            // An existing dictionary is kept rather than replaced, so calling this again after
            // loading the other file adds to the same entries.
            if (apiInfos == null)
                apiInfos = new Dictionary<string, ApiModel.TxtApiInfo>();
            ParseSourceLines();
            return;
        }


        //基于VB6.0API官方的txt文件，在传入的字典上补充API+Type+Constants信息
        public void LoadApiInfos(Dictionary<string, ApiModel.TxtApiInfo> dicapi)
        {
            // The caller's dictionary itself is filled and becomes ApiInfos, so the caller sees
            // every addition. It must not be null, as parsing calls ContainsKey on it.
            apiInfos = dicapi;
            ParseSourceLines();
            return;
        }

        //txt文件，字典ApiInfos变量回来包含所有原始信息已经修整信息。
        private Dictionary<string, ApiModel.TxtApiInfo> ParseSourceLines()
        {
            // Returns null when nothing has been loaded. The two public callers ignore the return
            // value either way.
            if (sourceLines == null)
                return null;


            bool isInsideTypeStatement = false;      //是否进入type语句中：遇到Type就标记为true，处理完End Type后恢复为false
            bool inWin64Scope = false;  //处于#If Win64语句的#Else分支时为true，遇到#If Win64或#End If恢复为false
            System.Text.StringBuilder typeBuilder = new System.Text.StringBuilder();
            string typeName = string.Empty;
            string key = string.Empty;
            ApiModel.TxtApiInfo info = null;
            ApiModel.ApiCategory category;

            // Starts as an empty string so the first pass appends nothing; afterwards null marks a
            // line that raised no note.
            string pendingMessage = string.Empty;
            string line = string.Empty, apiName = string.Empty, libName = string.Empty, aliasName = string.Empty;
            foreach (string rawLine in sourceLines)
            {
                // A note from one line is appended to AccumulatedText at the start of the next
                // loop pass, or after the loop for the last line.
                if (pendingMessage != null)
                    AccumulatedText += pendingMessage;
                pendingMessage = null;
                line = rawLine;

                //如果是在自定义类型中，那就不用判断了，直接交给Type处理
                if (isInsideTypeStatement == false)
                {
                    //先取出行前面的空白
                    line = line.TrimStart(new char[] { });
                    // Leading white space has just been trimmed, because TrimStart with an empty
                    // char array trims white space. Indented comments are therefore skipped too.
                    // Inside a Type block no trimming or skipping happens, so such lines become
                    // part of the block text.
                    if (line.StartsWith("'") == true)
                    {
                        continue;
                    }

                    //不是Public，Const，Declare开头的行，记住#If Win64状态后交给Type处理
                    if ((line.StartsWith("Public") == false) && (line.StartsWith("Const") == false) && (line.StartsWith("Declare") == false))
                    {
                        // Only lines inside an #Else branch count as the 32-bit variant. #If Win64
                        // and #End If clear the flag. All these directive lines then fall through
                        // to the Type section below, which drops them outside a block.
                        if (line.StartsWith("#If Win64"))
                            inWin64Scope = false;
                        if (line.StartsWith("#Else"))
                            inWin64Scope = true;
                        if (line.StartsWith("#End If"))
                            inWin64Scope = false;
                    }
                    else
                    {
                        #region 只有当行为Declare或者Constant的情况下，才会处理

                        // A PtrSafe Declare has one more word before the name than a plain one.
                        // For example, in Declare PtrSafe Function GetTickCount Lib "kernel32"
                        // Alias "GetTickCount", word 3 is the name, word 5 the library and word 7
                        // the alias, which keeps its quotes.
                        if (isPtrSafeResource == true)
                        {
                            #region 如果处理X64条件并且Declare信息
                            if (line.StartsWith("Declare"))
                            {
                                apiName = line.Split(' ')[3];
                                // A trailing "64" is cut off the name, so "Foo64" is stored under
                                // the key for "Foo" and meets the entry made from "Foo".
                                if (apiName.EndsWith("64"))
                                    apiName = apiName.Substring(0, apiName.Length - 2);
                                // Quotes are removed and a ".dll" suffix is cut off in any letter
                                // case, so "user32.dll" and "user32" give the same key part.
                                libName = line.Split(' ')[5].Replace("\"", "").Trim();
                                if (libName.ToLower().EndsWith(".dll"))
                                    libName = libName.Substring(0, libName.Length - 4);
                                aliasName = line.Split(' ')[7];
                                key = "Declare-" + libName + "-" + apiName;     //构造Dictionary的Key，一般而言为：Declare-User32-MessageBox
                                // Lowercasing lets keys from the two files match even when they
                                // differ in letter case; the entry keeps the name as first
                                // written.
                                key = key.ToLower();
                                category = ApiModel.ApiCategory.Declares;
                            }
                            else
                            {
                                // In PtrSafe mode a constant's name is taken as the second word,
                                // which fits a line of the form "Const NAME = ...".
                                apiName = line.Split(' ')[1];
                                libName = "";
                                aliasName = "";
                                key = "Constants-" + apiName;      //构造Dictionary的Key，一般而言为：Constants-HALFTONE
                                key = key.ToLower();
                                category = ApiModel.ApiCategory.Constants;
                            }
                            #endregion

                            //如果还没有这个Key，就新建对象存储
                            if (apiInfos.ContainsKey(key) == false)
                            {
                                info = new ApiModel.TxtApiInfo();
                                info.Category = category;
                                info.APIname = apiName;
                                info.libname = libName;
                                info.Aliasname = aliasName;
                                info.IsPtrSafe = true;
                                info.x64ok = true;
                                info.x86ok = false;
                                info.HaveWin64Else = false;
                                info.VBPtrSafeContents = line;
                                // DataOrigin records which sources filled the entry, in order, as
                                // comma-ended tags. A plain load followed by a PtrSafe load gives
                                // "x86,x64,".
                                info.DataOrigin = "x64,";
                                apiInfos.Add(key, info);
                            }
                            else        //key已经存储在dictionary了，那就看数值是否也已经存储了相应的对象，判Win32还是Else-win32来批量处理
                            {
                                // An entry has three text slots: the PtrSafe text, the PtrSafe
                                // text from an #Else branch, and the plain text. A later PtrSafe
                                // occurrence fills the first free PtrSafe slot. The #Else slot is
                                // taken only when the line is inside an #Else branch.
                                info = apiInfos[key];
                                //判断类型是标记是x64行的x64数据还是x32数据
                                if (info.x64ok == false)     //如果还没有存储x64信息
                                {
                                    // This fills the PtrSafe text of an entry that so far came
                                    // only from the plain file.
                                    info.x64ok = true;         //就存储，并且标记已经存储了相应的标志
                                    info.VBPtrSafeContents = line;
                                    info.DataOrigin = info.DataOrigin + "x64,";
                                }
                                else    //看看是不是第三种 不是x64的话那就可能是x64-32的
                                {
                                    if (info.HaveWin64Else == false && inWin64Scope == true)
                                    {
                                        info.HaveWin64Else = true;
                                        info.VBPtrSafeWin32Contents = line;
                                        info.DataOrigin = info.DataOrigin + "x64-32,";
                                    }
                                    else        //两种情况都处理过了，现在出现再次出现了，那就是重复了
                                    {
                                        // Only a note is recorded; the entry keeps its earlier
                                        // texts.
                                        pendingMessage = "PtrSafe " + key + " 重复\r\n";
                                    }
                                }
                            }
                        }
                        else
                        {
                            #region 如果处理X86条件并且Declare信息
                            if (line.StartsWith("Declare"))
                            {
                                // Plain Declares are read one word earlier than PtrSafe ones. For
                                // Declare Function MessageBox Lib "user32" Alias "MessageBoxA",
                                // word 2 is the name, word 4 the library and word 6 the alias.
                                apiName = line.Split(' ')[2];
                                libName = line.Split(' ')[4].Replace("\"", "").Trim();
                                if (libName.ToLower().EndsWith(".dll"))
                                    libName = libName.Substring(0, libName.Length - 4);
                                aliasName = line.Split(' ')[6];
                                key = "Declare-" + libName + "-" + apiName;     //构造Dictionary的Key，一般而言为：Declare-User32-MessageBox
                                key = key.ToLower();
                                category = ApiModel.ApiCategory.Declares;
                            }
                            else
                            {
                                // Plain constants take the third word as the name, which fits
                                // "Public Const NAME = ...".
                                apiName = line.Split(' ')[2];
                                libName = "";
                                aliasName = "";
                                key = "Constants-" + apiName;      //构造Dictionary的Key，一般而言为：Constants-HALFTONE
                                key = key.ToLower();
                                category = ApiModel.ApiCategory.Constants;
                            }
                            #endregion

                            //如果还没有这个Key，就新建对象存储
                            if (apiInfos.ContainsKey(key) == false)
                            {
                                info = new ApiModel.TxtApiInfo();
                                info.Category = category;
                                info.APIname = apiName;
                                info.libname = libName;
                                info.Aliasname = aliasName;
                                info.IsPtrSafe = false;
                                info.x64ok = false;
                                info.x86ok = true;
                                info.HaveWin64Else = false;
                                // The 7-character "Public " prefix is stripped before storing, and
                                // the comparison below depends on that.
                                if (line.StartsWith("Public "))
                                    info.VBContents = line.Substring(7);
                                else
                                    info.VBContents = line;
                                info.DataOrigin = "x86,";
                                apiInfos.Add(key, info);
                            }
                            else        //key已经存储在dictionary了，那就比较签名是否相同
                            {
                                info = apiInfos[key];
                                // The stored text has no "Public " prefix, so the line is compared
                                // without it too.
                                string plainText = line.StartsWith("Public ") ? line.Substring(7) : line;
                                // An entry that so far holds only PtrSafe text gets its plain text
                                // here, as the PtrSafe branch above fills a missing x64 text.
                                if (info.x86ok == false)
                                {
                                    info.x86ok = true;
                                    info.VBContents = plainText;
                                    info.DataOrigin = info.DataOrigin + "x86,";
                                }
                                else if (info.VBContents.Trim() != plainText.Trim())
                                {
                                    // A differing signature is added after the stored one,
                                    // separated by CRLF, so the entry keeps every variant. The
                                    // note lists all the stored variants.
                                    info.VBContents += "\r\n" + line;
                                    pendingMessage = key + " 签名不同\r\n" + info.VBContents + "\r\n";
                                    info.DataOrigin = info.DataOrigin + "x86,";
                                }
                                else
                                    pendingMessage = key + " 重复\r\n";
                            }
                        }

                        #endregion
                        // Declare and Const lines end here, so only other lines reach the Type
                        // handling below.
                        continue;
                    }
                }

                #region Type和结构信息处理

                // Inside a block lines are not trimmed, so indented member lines never match here.
                // Only the untrimmed start of a line decides.
                if (line.StartsWith("Type"))
                {
                    isInsideTypeStatement = true;
                    apiName = line.Split(' ')[1];
                    libName = "";
                    aliasName = "";

                    typeBuilder.Clear();
                    typeBuilder.Append(line);
                    // The type name is the second word, so "Type RECT" gives "RECT". The builder
                    // has been cleared so that each block starts fresh.
                    typeName = line.Split(' ')[1];
                    continue;
                }
                if (line.StartsWith("End Type"))
                {
                    // The block text runs from the Type line through End Type, with lines joined
                    // by CRLF, and it is stored whole in one text slot.
                    typeBuilder.Append("\r\n" + line);
                    key = "Type-" + typeName;
                    key = key.ToLower();
                    #region 需要带PtrSafe符号的Type数据的处理
                    // Types use the same slot rules as Declares: a free PtrSafe slot first, then
                    // the #Else slot inside an #Else branch, and otherwise a duplicate note.
                    if (isPtrSafeResource == true)
                    {
                        if (apiInfos.ContainsKey(key) == false)
                        {
                            info = new ApiModel.TxtApiInfo();
                            info.Category = ApiModel.ApiCategory.Type;
                            info.APIname = apiName;
                            info.libname = libName;
                            info.Aliasname = aliasName;
                            info.IsPtrSafe = true;
                            info.x64ok = true;
                            info.x86ok = false;
                            info.HaveWin64Else = false;
                            info.VBPtrSafeContents = typeBuilder.ToString();
                            info.DataOrigin = "x64,";
                            apiInfos.Add(key, info);
                        }
                        else
                        {
                            info = apiInfos[key];
                            if (info.x64ok == false)
                            {
                                // This fills the PtrSafe text of a Type that so far came only from
                                // the plain file.
                                info.x64ok = true;
                                info.VBPtrSafeContents = typeBuilder.ToString();
                            }
                            else
                            {
                                if (info.HaveWin64Else == false && inWin64Scope == true)
                                {
                                    info.HaveWin64Else = true;
                                    info.VBPtrSafeWin32Contents = typeBuilder.ToString();
                                    info.DataOrigin = info.DataOrigin + "x64-32,";
                                }
                                else
                                    pendingMessage = "PtrSafe Type " + key + "重复\r\n";
                            }
                        }
                    }
                    #endregion
                    else
                    {
                        #region 那些不带PtrSafe签名的Type
                        if (apiInfos.ContainsKey(key) == false)
                        {
                            info = new ApiModel.TxtApiInfo();
                            info.Category = ApiModel.ApiCategory.Type;
                            info.APIname = apiName;
                            info.libname = libName;
                            info.Aliasname = aliasName;
                            info.IsPtrSafe = false;
                            info.x64ok = false;
                            info.x86ok = true;
                            info.HaveWin64Else = false;
                            info.VBContents = typeBuilder.ToString();
                            info.DataOrigin = "x86,";
                            apiInfos.Add(key, info);
                        }
                        else        //如果已经存储了信息
                        {
                            info = apiInfos[key];
                            // As for Declare lines: a Type so far known only from the PtrSafe file
                            // gets its plain text; otherwise the whole block is compared.
                            if (info.x86ok == false)
                            {
                                info.x86ok = true;
                                info.VBContents = typeBuilder.ToString();
                                info.DataOrigin = info.DataOrigin + "x86,";
                            }
                            else if (info.VBContents.Trim() != typeBuilder.ToString().Trim())
                            {
                                info.VBContents += "\r\n" + typeBuilder.ToString();
                                info.DataOrigin = info.DataOrigin + "x86,";
                                pendingMessage = key + " 签名不同\r\n";
                            }
                            else
                                pendingMessage = "Type " + key + " 重复\r\n";
                        }
                        #endregion
                    }
                    typeName = string.Empty;
                    // The state is reset only after the entry is stored, so an End Type line never
                    // counts as a block member.
                    isInsideTypeStatement = false;      //真正处理完自定义类型的各种工作后，才能关闭这个状态
                    continue;
                }
                else
                {
                    // Outside a block, the lines that reach this point are dropped, such as #If
                    // lines. Inside a block each line is kept untrimmed and prefixed with CRLF.
                    if (isInsideTypeStatement == true)
                        typeBuilder.Append("\r\n" + line);
                    continue;
                }
                #endregion

            }
            // The note of the last line has no next pass to append it.
            if (pendingMessage != null)
                AccumulatedText += pendingMessage;
            // Returns the same dictionary object that was filled, not a copy.
            return apiInfos;
        }

        //字典ApiInfos包含所有原始信息以及修整信息，将信息整理存入ApiFunctions、TypeDefinitions、ConstantDefinitions
        /// <summary>
        /// 基于VB6官方的API文本文件读取后剥离获得的比较完善信息。
        /// </summary>
        public void BuildApiCollections()
        {
            // Each collection is created only once, so repeated calls add to what an earlier call
            // built.
            if (apiFunctions == null)
                apiFunctions = new Dictionary<string, ApiModel.APIFunction>();
            if (constantDefinitions == null)
                constantDefinitions = new Dictionary<string, ApiModel.Constants>();
            if (typeDefinitions == null)
                typeDefinitions = new Dictionary<string, ApiModel.Types>();
            //将ApiInfos分捡后转移到ApiFunctions、TypeDefinitions、ConstantDefinitions
            foreach (KeyValuePair<string, ApiModel.TxtApiInfo> entry in apiInfos)
            {
                string entryKey = entry.Key;
                ApiModel.TxtApiInfo entryInfo = entry.Value;

                //捡查到的信息是API直接的信息
                if (entryInfo.Category == ApiModel.ApiCategory.Declares)
                {
                    ApiModel.APIFunction function = new ApiModel.APIFunction();
                    // Declarations are keyed by name alone, without the library, so the same name
                    // from two libraries ends up in one object.
                    function.ApiName = entryInfo.APIname;
                    function.LibName = entryInfo.libname;
                    function.AliasName = entryInfo.Aliasname;
                    function.VBDeclare = entryInfo.VBContents;
                    function.VBPtrSafe = entryInfo.VBPtrSafeContents;
                    function.VBPtrSafeWin32 = entryInfo.VBPtrSafeWin32Contents;
                    function.Description = entryInfo.DescriptionCN;
                    //为某些API添加64位示例代码
                    if ((function.ApiName.EndsWith("FromPoint") || function.ApiName == "DragDetect"))
                    {
                        string FromPointExampleStr = "'Copies a POINTAPI into a LongLong." + "\r\nFunction PointToLongLong(point As POINTAPI) As LongLong" + "\r\n  Dim ll As LongLong" + "\r\n  Dim cbLongLong As LongPtr" + "\r\n  cbLongLong = LenB(ll)" + "\r\n  ' make sure the contents will fit" + "\r\n  If LenB(point) = cbLongLong Then" + "\r\n  CopyMemory ll, point, cbLongLong" + "\r\n  End If" + "\r\n  PointToLongLong = ll" + "\r\nEnd Function";
                        function.VBSampleCodeX64 = FromPointExampleStr;
                    }
                    if (apiFunctions.ContainsKey(function.ApiName) == false)
                        apiFunctions.Add(function.ApiName, function);
                    else
                    {
                        // When a name is already present, each text is joined to the stored one
                        // with CRLF. A missing side joins as empty text, since string
                        // concatenation treats null as empty. The sample code of later same-name
                        // entries is not carried over.
                        apiFunctions[function.ApiName].VBDeclare = apiFunctions[function.ApiName].VBDeclare + "\r\n" + function.VBDeclare;
                        apiFunctions[function.ApiName].VBPtrSafe = apiFunctions[function.ApiName].VBPtrSafe + "\r\n" + function.VBPtrSafe;
                        apiFunctions[function.ApiName].VBPtrSafeWin32 = apiFunctions[function.ApiName].VBPtrSafeWin32 + "\r\n" + function.VBPtrSafeWin32;
                    }
                }

                //如果是常量采集
                if (entryInfo.Category == ApiModel.ApiCategory.Constants)
                {
                    ApiModel.Constants constant = new ApiModel.Constants();
                    constant.ConstantsName = entryInfo.APIname;
                    constant.VBConst = entryInfo.VBContents;
                    constant.VBPtrSafe = entryInfo.VBPtrSafeContents;
                    constant.VBPtrSafeWin32 = entryInfo.VBPtrSafeWin32Contents;
                    constant.Description = entryInfo.DescriptionCN;
                    // Only the first constant of a given name is kept; later ones with that name
                    // are dropped.
                    if (constantDefinitions.ContainsKey(constant.ConstantsName) == false)
                        constantDefinitions.Add(constant.ConstantsName, constant);
                }

                //如果是自定义类型
                if (entryInfo.Category == ApiModel.ApiCategory.Type)
                {
                    ApiModel.Types typeDefinition = new ApiModel.Types();
                    typeDefinition.TypesName = entryInfo.APIname;
                    typeDefinition.VBType = entryInfo.VBContents;
                    typeDefinition.VBPtrSafe = entryInfo.VBPtrSafeContents;
                    typeDefinition.VBPtrSafeWin32 = entryInfo.VBPtrSafeWin32Contents;
                    typeDefinition.Description = entryInfo.DescriptionCN;
                    // As with constants, the first Type of a given name wins and later same-name
                    // entries are dropped.
                    if (typeDefinitions.ContainsKey(typeDefinition.TypesName) == false)
                        typeDefinitions.Add(typeDefinition.TypesName, typeDefinition);
                }

            }

            return;
        }
    }
}
