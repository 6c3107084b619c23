/*
 * Declares the COM interop surface for the Visual Basic editor object model so managed code can
 * call into it and receive its events. The enums give the integer codes that cross the COM
 * boundary for component types, procedure kinds, project protection and window state. _CodeModule
 * is a ComImport interface whose members read and edit a module's source by line number and locate
 * procedures by name and kind. The three dispatch interfaces describe event sinks, whose methods
 * are matched to incoming events by DispId.
 */
namespace Microsoft.Vbe.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    // <summary>
    // Indicates the language extension category to which a component belongs.
    // </summary>
    [Guid("BE39F3D5-1B13-11D0-887F-00A0C90F2744")]
    public enum vbext_ComponentType
    {
        /// <summary>
        /// The values are not contiguous (1, 2, 3, 11, 100), so tests against a component type
        /// should name the member rather than use a range or an ordinal.
        /// </summary>
        vbext_ct_StdModule = 1,
        vbext_ct_ClassModule = 2,
        vbext_ct_MSForm = 3,
        vbext_ct_ActiveXDesigner = 11,
        vbext_ct_Document = 100
    }

    // <summary>
    // Defines the possible procedure types that can be requested or returned.
    // </summary>
    public enum vbext_ProcKind
    {
        /// <summary>
        /// Let, Set and Get pick between property procedures that share one name, so the same
        /// ProcName can give different lines for each kind.
        /// </summary>
        vbext_pk_Proc = 0,
        vbext_pk_Let = 1,
        vbext_pk_Set = 2,
        vbext_pk_Get = 3
    }

    // <summary>
    // Specifies the protection state of the project.
    // </summary>
    [Guid("0002E129-0000-0000-C000-000000000046")]
    public enum vbext_ProjectProtection
    {
        /// <summary>
        /// Only two protection states are declared; any other integer arriving from COM casts to an
        /// unnamed enum value.
        /// </summary>
        vbext_pp_none = 0,
        vbext_pp_locked = 1
    }

    // <summary>
    // Returns or sets the current state of a window.
    // </summary>
    [Guid("BE39F3DC-1B13-11D0-887F-00A0C90F2744")]
    public enum vbext_WindowState
    {
        /// <summary>
        /// These integers are passed straight through to the editor, so their numbers must not be
        /// changed.
        /// </summary>
        vbext_ws_Normal = 0,
        vbext_ws_Minimize = 1,
        vbext_ws_Maximize = 2
    }

    // <summary>
    // Represents an editor component within the Visual Basic development environment.
    // </summary>
    [Guid("0002E16E-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface _CodeModule
    {
        /// <summary>
        /// DispId 0 makes Name the default member for late-bound callers, and the getter and setter
        /// share that id.
        /// </summary>
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// IndexerName exposes this read-only indexer as a property called Lines taking StartLine
        /// and Count, returning those lines as one BSTR.
        /// </summary>
        [IndexerName("Lines")]
        [DispId(1610743814)]
        string this[[In] int StartLine, [In] int Count]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743814)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// In a ComImport interface that is not dispatch-only, the order of declarations fixes the
        /// vtable slots, so moving or inserting a member sends calls to a different native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743812)]
        void AddFromString([In] [MarshalAs(UnmanagedType.BStr)] string String);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743816)]
        void InsertLines([In] int Line, [In] [MarshalAs(UnmanagedType.BStr)] string String);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743817)]
        void DeleteLines([In] int StartLine, [In] int Count = 1);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743818)]
        void ReplaceLine([In] int Line, [In] [MarshalAs(UnmanagedType.BStr)] string String);

        /// <summary>
        /// This parameterized property is declared as a get_ method marked SpecialName, because C#
        /// cannot declare named indexed properties; the same pattern holds for the next three
        /// members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1610743819)]
        int get_ProcStartLine([In] [MarshalAs(UnmanagedType.BStr)] string ProcName, [In] vbext_ProcKind ProcKind);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1610743820)]
        int get_ProcCountLines([In] [MarshalAs(UnmanagedType.BStr)] string ProcName, [In] vbext_ProcKind ProcKind);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1610743821)]
        int get_ProcBodyLine([In] [MarshalAs(UnmanagedType.BStr)] string ProcName, [In] vbext_ProcKind ProcKind);

        /// <summary>
        /// Both the procedure's name and its kind come back from one line number: the name as the
        /// BSTR return value and the kind through the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1610743822)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ProcOfLine([In] int Line, out vbext_ProcKind ProcKind);

        /// <summary>
        /// Read-only, like CountOfDeclarationLines below, so the line count changes only through
        /// the editing methods above.
        /// </summary>
        [DispId(1610743815)]
        int CountOfLines
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743815)]
            get;
        }

        [DispId(1610743823)]
        int CountOfDeclarationLines
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743823)]
            get;
        }
    }

    // <summary>
    // Contains events logged in the CommandBarControl collection.
    // </summary>
    [Guid("0002E131-0000-0000-C000-000000000046")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _dispCommandBarControlEvents
    {
        /// <summary>
        /// PreserveSig keeps the sink from turning a failing HRESULT into an exception; handled and
        /// CancelDefault are passed by reference so the handler can send its decision back to the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Click([In] [MarshalAs(UnmanagedType.IDispatch)] object CommandBarControl, [In] [Out] ref bool handled, [In] [Out] ref bool CancelDefault);
    }

    // <summary>
    // This member handles the events defined in the _dispCommandBarControlEvents.ClickEvent interface.
    // </summary>
    public delegate void _dispCommandBarControlEvents_ClickEventHandler([In] [MarshalAs(UnmanagedType.IDispatch)] object CommandBarControl, [In] [Out] ref bool handled, [In] [Out] ref bool CancelDefault);

    // <summary>
    // The VBComponentsEvents interface defines events for projects that support VBComponents.
    // </summary>
    [Guid("0002E116-0000-0000-C000-000000000046")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _dispVBComponentsEvents
    {
        /// <summary>
        /// Events on this dispatch interface are routed by DispId, so the numbers 1 to 6 must stay
        /// paired with these methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ItemAdded([In] [MarshalAs(UnmanagedType.Interface)] VBComponent VBComponent);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void ItemRemoved([In] [MarshalAs(UnmanagedType.Interface)] VBComponent VBComponent);

        /// <summary>
        /// OldName is passed as a BSTR together with the component, so a handler can connect the
        /// name it had before the event to the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ItemRenamed([In] [MarshalAs(UnmanagedType.Interface)] VBComponent VBComponent, [In] [MarshalAs(UnmanagedType.BStr)] string OldName);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void ItemSelected([In] [MarshalAs(UnmanagedType.Interface)] VBComponent VBComponent);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        void ItemActivated([In] [MarshalAs(UnmanagedType.Interface)] VBComponent VBComponent);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void ItemReloaded([In] [MarshalAs(UnmanagedType.Interface)] VBComponent VBComponent);
    }

    // <summary>
    // Contains events logged in the VBProjects collection.
    // </summary>
    [Guid("0002E103-0000-0000-C000-000000000046")]
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _dispVBProjectsEvents
    {
        /// <summary>
        /// This mirrors the component events for projects with DispIds 1 to 4; there is no selected
        /// or reloaded event here.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ItemAdded([In] [MarshalAs(UnmanagedType.Interface)] VBProject VBProject);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void ItemRemoved([In] [MarshalAs(UnmanagedType.Interface)] VBProject VBProject);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ItemRenamed([In] [MarshalAs(UnmanagedType.Interface)] VBProject VBProject, [In] [MarshalAs(UnmanagedType.BStr)] string OldName);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void ItemActivated([In] [MarshalAs(UnmanagedType.Interface)] VBProject VBProject);
    }
}
