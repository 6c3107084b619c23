/*
 * Sends a VBA code package to another process's window, found by its title, using a WM_COPYDATA
 * message. Send serializes the package to XML bytes with XmlSerializer and copies them into
 * unmanaged memory. It puts the package's code type in dwData, sends the message, and frees the
 * memory afterwards. The single instance is created in the static constructor. Two static helpers
 * copy a struct to and from a byte array through an unmanaged buffer.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Runtime.InteropServices;

namespace VBAIndenter
{
    public class COPYDATAHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;    // DataPassType   复制的时候不支持指针，但是可以用数值表示指针
            public int cbData;  // sizeof(数据)
            public IntPtr lpData;    // 数据
        }

        [DllImport("User32.dll")]
        public extern static int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT pcd);   // buffer on the source address space

        [DllImport("User32.dll")]
        public extern static IntPtr FindWindow(string lpClassName, string lpWindowName);    // 根据窗体的类名或窗口标题查找

        public static COPYDATAHelper Instance { get; private set; }

        const int WM_COPYDATA = 0x004A;

        static COPYDATAHelper()
        {
            Instance = new COPYDATAHelper();
        }

        private COPYDATAHelper() { }

        // 向指定窗体发送数据（跨进程）
        public void Send(string WindowTitle, TypeModel.VBACodePackage code)
        {
            IntPtr hWnd = IntPtr.Zero;   // 发送消息到的窗口的指针
            // Nothing is sent and nothing is reported when the title or the code text is null or
            // empty, or, further down, when no window has that title.
            if (string.IsNullOrEmpty(WindowTitle) || string.IsNullOrEmpty(code.CodeContent)) return;
            // A null class name makes FindWindow match on the window title alone.
            hWnd = FindWindow(null, WindowTitle);
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            byte[] payload = XmlSerializer<TypeModel.VBACodePackage>(code);
            if (payload == null)
            {
                MessageBox.Show("序列化失败！如果这个问题可以复现，请与作者联系。");
                return;
            }
            COPYDATASTRUCT cds = new COPYDATASTRUCT();
            // The code type is sent in dwData as a plain number, so the receiver can tell what
            // kind of content the XML bytes hold before it parses them.
            cds.dwData = (IntPtr)(int)code.CodeType;       // 你可以根据这个确定发送什么内容，若不然，这个值可以取0
            cds.lpData = Marshal.AllocCoTaskMem(payload.Length);  // 为数据分配空间
            Marshal.Copy(payload, 0, cds.lpData, payload.Length);    // 拷贝数据到新分配的空间
            cds.cbData = payload.Length;    // 数据长度
            // SendMessage blocks until the target window has handled WM_COPYDATA, and the receiver
            // sees the bytes only during that handling, so the buffer can be freed as soon as the
            // call returns.
            SendMessage(hWnd, WM_COPYDATA, 0, ref cds);     // 发送WM_COPYDATA 
            Marshal.FreeCoTaskMem(cds.lpData);
        }

        /// <summary>
        /// Any failure while building the serializer or writing the object is swallowed and turns
        /// into null, which Send reports with a message box; on success the array holds the whole
        /// XML document.
        /// </summary>
        public static byte[] XmlSerializer<T>(T obj)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    serializer.Serialize(ms, obj);
                    return ms.ToArray();
                }
            }
            catch {   }
            return null;
        }

        #region StructToBytes
        /// <summary>
        /// StructToBytes：结构体转byte[]
        /// </summary>
        /// <param name="structObj">要转换的结构体</param>
        /// <returns>转换后的byte[]</returns>
        public static byte[] StrutsToBytesArray(object structObj)
        {
            // The size comes from the struct's unmanaged layout, not its managed size; passing
            // false to StructureToPtr fits here because the freshly allocated buffer holds no
            // earlier structure to release.
            int rawsize = Marshal.SizeOf(structObj);
            byte[] rawDatas = new byte[rawsize];
            IntPtr buffer = Marshal.AllocCoTaskMem(rawsize);
            Marshal.StructureToPtr(structObj, buffer, false);
            Marshal.Copy(buffer, rawDatas, 0, rawsize);
            Marshal.FreeCoTaskMem(buffer);
            return rawDatas;
        }
        #endregion

        #region BytesToStruct
        /// <summary>
        /// BytesToStruct：byte[]转结构体
        /// </summary>
        /// <param name="bytes">要转换byte[]</param>
        /// <param name="type">结构体的类型：typeof(xxx)</param>
        /// <returns>转换后的结构体object（使用的时候需要类型转换）</returns>
        public static object BytesToStruts(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            // Null or too short input gives null. A longer array is accepted: all of it is copied,
            // but only the first size bytes are read into the struct.
            if (bytes == null || bytes.Length < size)
            {
                return null;
            }
            // 分配非托管内存
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            // 拷贝byte数组到非托管内存
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            // 转换非托管内存到结构体
            object structObj = Marshal.PtrToStructure(buffer, type);
            // 释放非托管内存
            Marshal.FreeHGlobal(buffer);
            return structObj;
        }
        #endregion
    }
}
