using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Vbe.Interop;

// Namespace for the interface
namespace VBAIndenter
{
    // IConnectUtilities Interface
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IConnectUtilities
    {
        // Subroutines and functions this interface has
        void ReadCode2VBE(string Datastring);
        /// <summary>
        /// In a dual interface, declaration order sets the vtable slots, so add new members after
        /// GetVersion and never reorder.
        /// </summary>
        Boolean IsActive();
        string GetVersion();
    }
}
