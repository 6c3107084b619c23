namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlEdit = 2,
        msoControlDropdown = 3,
        msoControlComboBox = 4,
        msoControlPopup = 10
    }

    public enum MsoBarPosition
    {
        msoBarLeft = 0,
        msoBarTop = 1,
        msoBarRight = 2,
        msoBarBottom = 3,
        msoBarFloating = 4,
        msoBarPopup = 5,
        msoBarMenuBar = 6
    }

    public enum MsoBarProtection
    {
        msoBarNoProtection = 0,
        msoBarNoCustomize = 1
    }

    // <summary>
    // The command bars of the host. The indexer takes a 1-based index or a bar's name and throws
    // for an unknown name.
    // </summary>
    [Guid("000C0302-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface _CommandBars
    {
        [DispId(1610809345)]
        CommandBar ActiveMenuBar { get; }

        [DispId(1610809346)]
        CommandBar Add([In] object Name, [In] object Position, [In] object MenuBar, [In] object Temporary);

        [DispId(1610809352)]
        CommandBarControl FindControl([In] object Type, [In] object Id, [In] object Tag, [In] object Visible);

        [DispId(0)]
        CommandBar this[[In] object Index] { get; }

        [DispId(1610809362)]
        CommandBarControls FindControls([In] object Type, [In] object Id, [In] object Tag, [In] object Visible);
    }

    [Guid("55F88893-7708-11D1-ACEB-006008961DA5")]
    [ComImport()]
    public interface CommandBars : _CommandBars
    {
    }

    [Guid("000C0304-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBar
    {
        [DispId(1610874883)]
        CommandBarControls Controls { get; }

        [DispId(1610874884)]
        void Delete();

        [DispId(1610874898)]
        MsoBarProtection Protection { get; set; }

        [DispId(1610874906)]
        bool Visible { get; set; }
    }

    // <summary>
    // The controls of one bar. Add puts the control before the 1-based index Before, or at the
    // end when Before is missing.
    // </summary>
    [Guid("000C0306-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBarControls
    {
        [DispId(1610809344)]
        CommandBarControl Add([In] object Type, [In] object Id, [In] object Parameter, [In] object Before, [In] object Temporary);

        [DispId(1610809345)]
        int Count { get; }

        [DispId(0)]
        CommandBarControl this[[In] object Index] { get; }
    }

    [Guid("000C0308-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBarControl
    {
        [DispId(1610874882)]
        string Caption { get; set; }

        [DispId(1610874887)]
        void Delete([In] object Temporary);

        [DispId(1610874917)]
        string Tag { get; set; }

        [DispId(1610874922)]
        MsoControlType Type { get; }

        [DispId(1610874924)]
        bool Visible { get; set; }
    }

    [Guid("000C030E-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBarButton : CommandBarControl
    {
        [DispId(1610940420)]
        int FaceId { get; set; }
    }

    // <summary>
    // A menu item that opens its own bar; Controls are that bar's controls.
    // </summary>
    [Guid("000C030A-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBarPopup : CommandBarControl
    {
        [DispId(1610940416)]
        CommandBar CommandBar { get; }

        [DispId(1610940417)]
        CommandBarControls Controls { get; }
    }

    [Guid("000C030C-0000-0000-C000-000000000046")]
    [ComImport()]
    public interface CommandBarComboBox : CommandBarControl
    {
        /// <summary>
        /// The list items, 1-based, seen from C# as an indexer named List.
        /// </summary>
        [IndexerName("List")]
        [DispId(1610940432)]
        string this[[In] int Index] { get; set; }

        [DispId(1610940434)]
        int ListCount { get; }
    }
}
