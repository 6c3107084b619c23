using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace VbaApi
{
    /// <summary>
    /// Class providing references to the external methods to use COM in the Running Object Table.
    /// </summary>
    internal class OleInterop
    {
        /// <summary>
        /// Zero is ACTIVEOBJECT_STRONG, so the Running Object Table holds a strong reference to the
        /// object.
        /// </summary>
        internal const uint DefaultRegistrationFlags = 0;

        [DllImport("oleaut32.dll")]
        internal static extern uint RegisterActiveObject(
                [MarshalAs(UnmanagedType.IUnknown)] object pIUnknown,
                ref Guid refclsid,
                uint flags,
                out int pdwRegister);

        /// <summary>
        /// CreateBindCtx requires reserved to be zero.
        /// </summary>
        [DllImport("Ole32.Dll")]
        internal static extern int CreateBindCtx(int reserved, out IBindCtx bindCtx);

        /// <summary>
        /// Releases a COM wrapper. Any other object, such as a managed object that a host hands
        /// out, is no wrapper and is left alone; 0 comes back for it.
        /// </summary>
        internal static int ReleaseComObject(object comObject)
        {
            return Marshal.IsComObject(comObject) ? Marshal.ReleaseComObject(comObject) : 0;
        }
    };
}
