using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;
using Microsoft.CSharp;
using System.Collections;


namespace VbaApi
{
    /// <summary>
    /// Helper for OS, .NET, font and file queries, plus message boxes that close themselves after a
    /// delay.
    /// </summary>
    internal class SystemHelper//系统信息查询与定时消息框辅助类
    {
        [DllImport("user32.dll", EntryPoint = "MessageBoxTimeoutA")]
        public static extern int MessageBoxTimeoutA(IntPtr hWnd, String msg, String Caps, int type, int Id, int time);

        /// <summary>
        /// The return value is discarded, so callers cannot tell whether the box timed out or was
        /// clicked.
        /// </summary>
        public static void ShowTimedMessageBox(IntPtr hWnd, string msg, string Caps, int type, int Id, int time)
        {
            MessageBoxTimeoutA(hWnd, msg, Caps, type, Id, time);
        }

        #region 获取OS位数和 .NET Framework版本信息
        /// <summary>
        /// Any failure while reading the name returns the text "Unknown OS" instead of throwing.
        /// </summary>
        public static string GetOsFullName()
        {
            var manufacturer = "Unknown OS";
            try
            {
                manufacturer = new ComputerInfo().OSFullName;
            }
            catch (Exception)
            {
            }
            return manufacturer;
        }

        /// <summary>
        /// 获得操作系统类型
        /// </summary>
        /// <param name="OS_Caption"></param>
        /// <param name="OS_Version"></param>
        public static void GetOsCaptionAndVersion(out string OS_Caption, out string OS_Version)
        {
            // Both outputs stay empty if WMI returns no instance. If several instances come back,
            // the last one wins.
            OS_Caption = string.Empty; OS_Version = string.Empty;
            using (ManagementClass manangementClass = new ManagementClass("Win32_OperatingSystem"))//定义Net下WMI容器类成员
            using (var collection = manangementClass.GetInstances())//获取集合
            using (var enumerator = collection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject mObject = (ManagementObject)enumerator.Current;
                    var item = mObject.GetPropertyValue("Caption");
                    if (item != null)
                        OS_Caption = (string)item;
                    item = mObject["Version"].ToString();
                    if (item != null)
                        OS_Version = (string)item;
                    // Each enumerated object is disposed here because the enumerator's using block
                    // does not release the objects it hands out.
                    mObject.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取操作系统架构
        /// 返回值："x64"为64位操作系统；"x86"为32位操作系统。
        /// </summary>
        /// <returns></returns>
        public static string GetOsArchitecture()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return "x64";
            }
            else
            {
                return "x86";
            }
        }

        /// <summary>
        /// 获取当前进程架构
        /// 返回值："x64"为64位进程；"x86"为32位进程。
        /// </summary>
        /// <returns></returns>
        public static string GetProcessArchitecture()
        {
            if (Environment.Is64BitProcess)
            {
                return "x64";
            }
            else
            {
                return "x86";
            }
        }

        /// <summary>
        /// 当前进程是否为64位进程
        /// </summary>
        public static bool IsProcess64Bit()
        {
            return Environment.Is64BitProcess;
        }

        /// <summary>
        /// 操作系统是否为64位操作系统
        /// </summary>
        public static bool IsOs64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// 判断当前进程的主模块文件是否为64位可执行文件
        /// </summary>
        /// <returns></returns>
        public static bool IsProcessImage64Bit()
        {
            // This checks the header type of the executable file on disk, not the bitness flag of
            // the running process.
            bool retVal = false;
            string fileName = Process.GetCurrentProcess().MainModule.FileName;
            if (!string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName))
            {
                NativeMethods.GetBinaryType(fileName, out NativeMethods.BinaryType type);//使用Kernel32的类
                if (type == NativeMethods.BinaryType.SCS_64BIT_BINARY)
                    retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// 检查余留文件
        /// </summary>
        public static void DeleteOldFiles(string dir, int days)
        {
            // Any exception ends the whole pass silently, so files after it in the list are not
            // checked.
            try
            {
                // A missing directory or days below 1 means nothing is deleted.
                if (!Directory.Exists(dir) || days < 1) return;
                DateTime currentDt = DateTime.Now;
                var files = from f in Directory.GetFiles(dir)
                            where File.Exists(f)
                            select f;
                foreach (var item in files)
                {
                    DateTime dt = File.GetLastWriteTime(item);
                    long value = currentDt.Ticks - dt.Ticks;
                    TimeSpan ts = new TimeSpan(value);
                    // The age must be strictly greater than days. With days = 7, a file last
                    // written 7.5 days ago is deleted and one written exactly 7 days ago is kept.
                    if (ts.TotalDays > days)
                        File.Delete(item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 检测是否以管理员模式启动
        /// </summary>
        /// <returns></returns>
        public static bool IsAdministrator()
        {
            System.Security.Principal.WindowsIdentity current = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(current);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// 查询是否存在 .NET 4.0,且版本大于或等于4.5.2，版本初始minRequired=379893
        /// </summary>
        public static bool IsNetFramework452Installed() {
            bool ret = false;
            try
            {
                // The 32-bit registry view is read no matter how many bits the calling process
                // has.
                RegistryKey view = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using (RegistryKey registryKey = view.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    if (registryKey != null && registryKey.GetValue("Release") != null)
                    {
                        // A Release value that is not a 32-bit integer throws here, and the catch
                        // turns that into false.
                        if ((int)registryKey.GetValue("Release") >= 379893)
                            ret = true;
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 查询Microsoft .NET Framework版本号
        /// </summary>
        public static string GetDotNet4Version()
        {
            // Unlike the installed check, this method has no catch, so registry errors reach the
            // caller.
            RegistryKey view = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using (RegistryKey registryKey = view.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (registryKey != null && registryKey.GetValue("Release") != null)
                {
                    int releaseKey = (int)registryKey.GetValue("Release");
                    return CheckFor461310(releaseKey);
                }
                else if (IsDotNet40Installed())
                {
                    return ".Net 4.0 framework.";
                }
                else
                {
                    return "Not detected .Net 4.0 framework.";
                }
            }
        }

        /// <summary>
        /// 查询是否安装了 ".Net 4.0 框架."
        /// </summary>
        public static bool IsDotNet40Installed()
        {
            bool bRet = false;
            var dotnetVers = GetVersionFromRegistry();
            // Folder names lose their leading "v", so "v4.0.30319" becomes "4.0.30319". The joined
            // list is searched for "4.0" anywhere.
            if (string.Join(" , ", dotnetVers).Contains("4.0"))
            {
                bRet = true;
            }
            return bRet;

            // 获得计算机上安装的.net版本,比如 1.0  、1.1等
            string[] GetVersionFromRegistry()
            {
                // 获得已安装的.net版本

                DirectoryInfo[] directoryInfos = new DirectoryInfo(System.Environment.SystemDirectory + @"\..\Microsoft.NET\Framework").GetDirectories("v?.?.*");
                ArrayList ret = new ArrayList();

                foreach (var directoryInfo in directoryInfos)
                {
                    ret.Add(directoryInfo.Name.Substring(1));
                }

                return ret.ToArray(typeof(string)) as string[];
            }
        }

        /// <summary>
        /// Thresholds are checked from highest to lowest, and the first match wins. A value below
        /// 378389 returns the not-detected text. Some labels keep a trailing space.
        /// </summary>
        private static string CheckFor461310(int releaseKey)
        {
            if (releaseKey >= 528049)
                return "4.8 or later";
            if (releaseKey >= 528040)
                return "4.8 or later";
            if (releaseKey >= 461814)
                return "4.7.2 ";
            if (releaseKey >= 461808)
                return "4.7.2 ";
            if (releaseKey >= 461310)
                return "4.7.1 ";
            if (releaseKey >= 461308)
                return "4.7.1 ";
            if (releaseKey >= 460805)
                return "4.7 ";
            if (releaseKey >= 460798)
                return "4.7 ";
            if (releaseKey >= 394806)
                return "4.6.2 ";
            if (releaseKey >= 394802)
                return "4.6.2 ";
            if (releaseKey >= 394271)
                return "4.6.1";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393297)
                return "4.6";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378758)
                return "4.5.1";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            else
                return "Not detect .Net framework 4.5 or later!";
        }


        #endregion
        /// <summary>
        /// 判断计算机是否安装了某字体
        /// </summary>
        /// <param name="fontName">字体名称</param>
        /// <returns></returns>
        public static bool IsFontInstalled(string fontName)
        {
            bool isExist = false;    //是否存在
            System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection(); //获取当前系统的字体FontFamily
            System.Drawing.FontFamily[] fontFamilies = fonts.Families;
            int count = fontFamilies.Length;

            for (int j = 0; j < count; j++)
            {
                // The comparison ignores case: "arial" matches "Arial".
                if (fontFamilies[j].Name.ToLower() == fontName.ToLower())
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }

        public static bool TryCreateUri(string s, out System.Uri u)
        {
            // RelativeOrAbsolute also accepts relative strings such as "a/b", so success does not
            // mean the URI is absolute.
            return System.Uri.TryCreate(s, System.UriKind.RelativeOrAbsolute, out u);
        }
    }
}
