using Microsoft.CSharp;
using Microsoft.Vbe.Interop;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using static VBAIndenter.TypeModel;
using System.Management;
using VbaApi;

namespace VBAIndenter
{
    /// <summary>
    /// COM entry point for clients. The static Instance is the object that RegisterROT places in
    /// the running object table.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IConnectUtilities))]
    [ProgId("VBAIndenter.ComServer")]
    [Guid("9B3F9B1B-C52F-4334-926C-8420F6C46BC5")]
    [ComVisible(true)]
    public class ComServer : IConnectUtilities, IDisposable
    {
        // 实例化对象
        public static ComServer Instance = new ComServer();
        bool _isDisposed;//保护接口

        /// <summary>
        /// Strong registration keeps Instance alive in the running object table until RevokeROT is
        /// called.
        /// </summary>
        private const uint ACTIVEOBJECT_STRONG = 0u;
        private const uint ACTIVEOBJECT_WEAK = 1u;

        // 用于标识ROT
        private int m_dwRegister = 0;


        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose revokes the registration. The finalizer path leaves the running
        /// object table alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;
            if (disposing)
            {
                RevokeROT();
            }
            _isDisposed = true;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~ComServer()
        {
            Dispose(false);
        }

        /// <summary>
        /// 向修改端写入VBA代码
        /// </summary>
        public void ReadCode2VBE(string Datastring)
        {
            // Datastring must be XML for a VBACodePackage. Malformed XML gives a package
            // with no CodeContent, and the method returns silently.
            byte[] requestPayload = Encoding.UTF8.GetBytes(Datastring);
            VBACodePackage package = this.XmlDeserializer<VBACodePackage>(requestPayload);
            if (string.IsNullOrEmpty(package.CodeContent)) return;
            // C# packages are ignored without any message.
            if (package.CodeType == CodeType.CSharp) return;
            if (null == VbeSession.Instance.CodePaneModule)
            {
                SystemHelper.ShowTimedMessageBox(IntPtr.Zero, "请打开一个代码窗口！", "友情提示：", 0, 0, 2500);
                return;
            }

            string code = package.CodeContent;



            switch (package.CodeType)
            {
                case CodeType.Text:
                    {
                        #region 普通文本模式

                        //每次插入一行代码注释
                        string[] lines = code.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (!lines[i].StartsWith("'"))
                                lines[i] = "'" + lines[i];
                        }

                        // The lines are rejoined with "\r". For example, "a\r\n\r\n'b" becomes
                        // "'a\r'b".
                        code = string.Join("\r", lines);

                        // Only the selection's start line is used. The text goes in before that
                        // line, and existing lines move down.
                        VbeSession.Instance.CachedCodePane.GetSelection(out int startLine, out int startColumn, out int endLine, out int endColumn);  //获取当前光标信息
                        VbeSession.Instance.CodePaneModule.InsertLines(startLine, code);//插入

                        #endregion
                        break;
                    }

                case CodeType.Statement:
                case CodeType.SubProcedure:
                    {
                        #region 逻辑各式和语句及子过程
                        VbeSession.Instance.CachedCodePane.GetSelection(out int startLine, out int startColumn, out int endLine, out int endColumn);  //获取当前光标信息
                        VbeSession.Instance.CodePaneModule.InsertLines(startLine, code);//插入

                        #endregion
                        break;
                    }

                case CodeType.StandardModule:
                case CodeType.ClassModule:
                    {
                        #region 添加模块
                        VBComponents components = VbeSession.Instance.Components;
                        if (null != components)
                        {
                            string moduleName = string.Empty;
                            // The header prefix ''ModuleName=" is 14 characters long, so the name
                            // starts at index 14.
                            if (code.StartsWith("''ModuleName=\""))
                            {
                                int first = code.IndexOf("\"", 14);
                                int second = code.IndexOf("\n", 14);
                                // first > 15 requires a name of at least two characters. For
                                // example, ''ModuleName="Tools" gives first = 19 and the name
                                // "Tools".
                                if (first > 15 && second > first)
                                {
                                    moduleName = code.Substring(14, first - 14);
                                    // The header line is removed through its "\n" only when
                                    // parsing succeeds. Otherwise the whole text, header included,
                                    // is inserted.
                                    code = code.Substring(second + 1, code.Length - second - 1);
                                }
                            }
                            // The parsed name is offered as the default. Cancel or an empty entry
                            // returns "", which skips module creation.
                            string newName = Interaction.InputBox("请输入要插入的模块名", "友情提示：", moduleName, -1, -1);

                            if (!string.IsNullOrEmpty(newName))
                            {
                                bool isUnique = true;
                                VBComponent existing = null;
                                // VBComponents is 1-based. Names are compared case-sensitively.
                                // Items that throw are skipped.
                                for (int i = 1; i <= components.Count; i++)
                                {
                                    try
                                    {
                                        existing = components.Item(i);
                                        if (existing.Name == newName)
                                            isUnique = false;
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        // Each component wrapper is released as soon as it is
                                        // checked, so the editor does not hold extra references.
                                        if (null != existing)
                                            OleInterop.ReleaseComObject(existing);
                                    }
                                    if (!isUnique) break;
                                }
                                if (isUnique)
                                {
                                    VBComponent added = null;
                                    try
                                    {
                                        // The module is added first and renamed afterwards.
                                        if (package.CodeType == CodeType.StandardModule)
                                        {
                                            added = components.Add(vbext_ComponentType.vbext_ct_StdModule);
                                            added.Name = newName;
                                            CodeModule module = added.CodeModule;
                                            module.AddFromString(code);
                                            OleInterop.ReleaseComObject(module);
                                        }
                                        else
                                        {
                                            added = components.Add(vbext_ComponentType.vbext_ct_ClassModule);
                                            added.Name = newName;
                                            CodeModule module = added.CodeModule;
                                            module.AddFromString(code);
                                            OleInterop.ReleaseComObject(module);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("创建模块时发生错误：" + e.ToString(), "错误：");
                                    }
                                    finally
                                    {
                                        if (null != added)
                                            OleInterop.ReleaseComObject(added);
                                    }
                                }
                                else
                                {
                                    SystemHelper.ShowTimedMessageBox(IntPtr.Zero, "模块名称已经存在！", "友情提示：", 0, 0, 3000);
                                }
                            }
                        }
                        #endregion
                        break;
                    }

                default:
                    {
                        SystemHelper.ShowTimedMessageBox(IntPtr.Zero, "不支持的代码类型！", "友情提示：", 0, 0, 3000);
                        break;
                    }
            }
        }


        /// <summary>
        /// 一个用于客户端诊断的方法，用于测试活性。
        /// </summary>
        public bool IsActive()
        {
            return true;
        }

        /// <summary>
        /// 返回VBAIndenter的版本号
        /// </summary>
        public string GetVersion()
        {
            return "1.0";
        }

        /// <summary>
        /// 注册ROT：用于进程间通讯，获取到客户端的句柄
        /// </summary>
        public void RegisterROT()
        {
            // The class GUID is the key clients use to find this object through GetActiveObject.
            Guid classId = typeof(ComServer).GUID;
            m_dwRegister = 0;
            uint result = OleInterop.RegisterActiveObject(ComServer.Instance, ref classId, ACTIVEOBJECT_STRONG, out m_dwRegister);
            if (result != 0)
            {
                // The failure HRESULT is logged in hex, and m_dwRegister stays 0.
                System.Diagnostics.Trace.WriteLine("ROT注册失败:" + result.ToString("X"));
            }
            else
            {
                // A successful registration clears the disposed flag, so a later Dispose revokes
                // the registration again.
                _isDisposed = false;
            }
        }

        /// <summary>
        /// 注销ROT
        /// </summary>
        public void RevokeROT()
        {
            // Zero means nothing is registered. Resetting it afterwards makes repeated calls do
            // nothing.
            if (m_dwRegister != 0)
            {
                OleInterop.CreateBindCtx(0, out IBindCtx mBindCtx);
                mBindCtx.GetRunningObjectTable(out IRunningObjectTable rotTable);
                try
                {
                    rotTable.Revoke(m_dwRegister);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Running Objects Table Revoke error!!!" + ex.ToString());
                }
                m_dwRegister = 0;
            }
        }

        public T XmlDeserializer<T>(byte[] data)
        {
            T obj;
            try
            {
                using (MemoryStream mStream = new MemoryStream(data))
                {
                    mStream.Seek(0, SeekOrigin.Begin);
                    XmlSerializer mSerializer = new XmlSerializer(typeof(T));
                    // DTDs are rejected and no resolver is set, so the payload cannot pull in
                    // external entities or documents.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(mStream, settings))
                    {
                        obj = (T)mSerializer.Deserialize(reader);
                    }
                }
            }
            catch
            {
                // Any failure, including XML that does not match T, returns default(T), which is
                // null for class types.
                return default(T);
            }
            return obj;
        }
    }
}
