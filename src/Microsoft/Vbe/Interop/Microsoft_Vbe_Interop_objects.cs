namespace Microsoft.Vbe.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    // <summary>
    // The root object of the Visual Basic editor; the add-in receives it in OnConnection.
    // </summary>
    [Guid("0002E166-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface VBE
    {
        [DispId(100)]
        string Version { get; }

        [DispId(107)]
        VBProjects VBProjects { get; }

        [DispId(108)]
        Microsoft.Office.Core.CommandBars CommandBars { get; }

        [DispId(109)]
        CodePanes CodePanes { get; }

        [DispId(110)]
        Windows Windows { get; }

        [DispId(111)]
        Events Events { get; }

        [DispId(112)]
        Addins Addins { get; }

        [DispId(113)]
        VBComponent SelectedVBComponent { get; }

        [DispId(114)]
        Window MainWindow { get; }

        [DispId(115)]
        Window ActiveWindow { get; }

        [DispId(116)]
        CodePane ActiveCodePane { get; }

        [DispId(117)]
        VBProject ActiveVBProject { get; }
    }

    // <summary>
    // The projects of the editor. Its events come through the _dispVBProjectsEvents connection
    // point.
    // </summary>
    [Guid("0002E165-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface VBProjects
    {
    }

    [Guid("0002E160-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface VBProject
    {
        [DispId(135)]
        VBComponents VBComponents { get; }
    }

    // <summary>
    // The components of one project. Item takes a 1-based index or a name. Its events come
    // through the _dispVBComponentsEvents connection point.
    // </summary>
    [Guid("0002E162-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface VBComponents
    {
        [DispId(0)]
        VBComponent Item([In] object index);

        [DispId(10)]
        int Count { get; }

        [DispId(12)]
        VBComponent Add([In] vbext_ComponentType ComponentType);
    }

    [Guid("0002E163-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface VBComponent
    {
        [DispId(0)]
        string Name { get; set; }

        [DispId(7)]
        CodeModule CodeModule { get; }
    }

    // <summary>
    // The code module object; all its members are those of _CodeModule.
    // </summary>
    [Guid("0002E16E-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CodeModule : _CodeModule
    {
    }

    [Guid("0002E172-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CodePanes
    {
    }

    // <summary>
    // A code window. Lines and columns of the selection begin at 1.
    // </summary>
    [Guid("0002E176-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CodePane
    {
        [DispId(1610743813)]
        void GetSelection(out int StartLine, out int StartColumn, out int EndLine, out int EndColumn);

        [DispId(1610743814)]
        void SetSelection([In] int StartLine, [In] int StartColumn, [In] int EndLine, [In] int EndColumn);

        [DispId(1610743820)]
        CodeModule CodeModule { get; }
    }

    [Guid("0002E16B-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface Window
    {
        [DispId(1610743816)]
        bool Visible { get; set; }

        [DispId(1610743829)]
        int HWnd { get; }
    }

    [Guid("F57B7ED0-D8AB-11D1-85DF-00C04F98F42C")]
    [ComImport()]
    public interface Windows
    {
        /// <summary>
        /// Creates a tool window that hosts the ActiveX control named by ProgId; the control
        /// comes back through DocObj.
        /// </summary>
        [DispId(1610809347)]
        Window CreateToolWindow([In] AddIn AddInInst, [In] string ProgId, [In] string Caption, [In] string GuidPosition, [In, Out] ref object DocObj);
    }

    [Guid("DA936B62-AC8B-11D1-B6E5-00A0C90F2744")]
    [ComImport()]
    public interface Addins
    {
    }

    [Guid("DA936B64-AC8B-11D1-B6E5-00A0C90F2744")]
    [ComImport()]
    public interface AddIn
    {
    }

    [Guid("0002E167-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface Events
    {
        /// <summary>
        /// A parameterized property, so it appears as a get_ method. The object that comes back
        /// raises the control's clicks through the _dispCommandBarControlEvents connection point.
        /// </summary>
        [SpecialName]
        [DispId(1610743809)]
        CommandBarEvents get_CommandBarEvents([In] [MarshalAs(UnmanagedType.IDispatch)] object CommandBarControl);
    }

    [Guid("0002E132-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBarEvents
    {
    }
}
