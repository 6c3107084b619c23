/*
 * Wraps the host's Office CommandBars collection in one shared instance that adds, finds, deletes
 * and relabels menu bars, popups, buttons and combo boxes. Initialize must be called with that
 * collection before the bar-creating and lookup methods do anything; until then they return null,
 * or simply return. All state is static and shared by the process: the bars collection, the
 * Localizer and the disposed flag. Each control added here keeps its untranslated caption key in
 * Tag and shows the text the Localizer returns for that key. The Refresh and Localize methods
 * later read Tag back so every control can be relabeled for another language.
 */
namespace VbaApi
{
    using Microsoft.Office.Core;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exactly one instance is created, by the static constructor, and callers reach it through
    /// Instance. Every field is static, so the instance holds no state of its own.
    /// </summary>
    internal sealed class CommandBarManager : IDisposable
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static CommandBarManager _instance = null;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        internal static CommandBarManager Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        /// <summary>
        /// Runs once, before the type is first used. It resets the static fields and creates the
        /// single instance. vbebars stays null here, so Initialize must follow before any bar can
        /// be created or looked up.
        /// </summary>
        static CommandBarManager()
        {
            _instance = null;
            vbebars = null;
            Instance = new CommandBarManager();
        }

        /// <summary>
        /// 构造函数，单例模式供程序内部调用
        /// </summary>
        private CommandBarManager()
        {
        }

        #region IDisposable 成员
        private static Microsoft.Office.Core.CommandBars vbebars = null;
        //本地化文本
        private static Localizer localizer;
        /// <summary>
        /// Stores the Localizer instance and the host's CommandBars collection for every later
        /// call, and clears the shared disposed flag. The localizer is assigned before the argument
        /// is checked, so a null argument throws NullReferenceException after that assignment. In
        /// that case vbebars keeps whatever value it had before.
        /// </summary>
        public static void Initialize(CommandBars bars)
        {
            _disposed = false;
            localizer = Localizer.Instance;
            if (bars != null) vbebars = bars;
            else throw new NullReferenceException();
        }

        /// <summary>
        /// Implement support for IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // GC.SuppressFinalize keeps the finalizer from running for this object once Dispose
            // has already been called.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Because the flag is static, it belongs to the whole process rather than to one object.
        /// Initialize sets it back to false.
        /// </summary>
        private static bool _disposed = false;

        /// <summary>
        /// Protect against multiple dispose calls.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The second and later calls return here at once. The only effect of a call is setting
            // this flag.
            if (_disposed) return;
            _disposed = true;
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~CommandBarManager()
        {
            // Passes false, following the Dispose(bool) pattern, so the call is marked as coming
            // from the garbage collector rather than from Dispose.
            Dispose(false);
        }

        #endregion

        #region Excel2003 CommandBar对象的封装
        #region 新建菜单
        /// <summary>
        /// 创建菜单项
        /// </summary>
        /// <param name="commandBar">添加到哪个命令栏</param>
        /// <param name="caption">菜单项的显示文本</param>
        /// <param name="type">菜单项的类型</param>
        /// <param name="before">菜单项的位置</param>
        /// <returns>CommandBarControl添加的菜单对象</returns>
        public CommandBarControl AddControlToBar(CommandBar commandBar, string caption, MsoControlType type, object before)
        {
            // Returns null until Initialize has supplied the bars collection. Controls.Add is
            // called with Temporary set to true, so the control is not kept after the host closes.
            // before sets the position; Type.Missing appends the control at the end.
            if (vbebars == null) return null;
            CommandBarControl control = commandBar.Controls.Add(type, Type.Missing, Type.Missing, before, true);
            // The untranslated caption stays in Tag as the lookup key. RefreshCaptionsByTag,
            // LocalizeBar and LocalizePopup fetch new text from Tag, so Tag must never be
            // overwritten with display text.
            control.Tag = caption;
            control.Caption = localizer.GetText(caption, "");
            return control;
        }
        /// <summary>
        /// 工具栏控件
        /// </summary>
        /// <param name="menucontrol"></param>
        /// <param name="caption"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public CommandBarControl AddControlToPopup(CommandBarPopup menucontrol, string caption, MsoControlType type)
        {
            if (vbebars == null) return null;
            // The control is added to the popup's own CommandBar with no Before position, so each
            // new control lands at the end of the popup's list. It is also temporary.
            CommandBarControl control = menucontrol.CommandBar.Controls.Add(type, Type.Missing, Type.Missing, Type.Missing, true);
            control.Tag = caption;
            control.Caption = localizer.GetText(caption, "");
            return control;
        }

        /// <summary>
        /// 工具栏按钮
        /// </summary>
        /// <param name="menucontrol">The parent tool bar</param>
        /// <param name="caption">显示英文标题</param>
        /// <param name="faceid">显示图标编号，根据不同的编号显示不同的图标</param>
        /// <returns></returns>
        public CommandBarButton AddButtonToPopup(CommandBarPopup menucontrol, string caption, int faceid)
        {
            // The guard here is on the popup rather than on vbebars, so this method does not
            // depend on Initialize having supplied the bars collection. It still uses the
            // localizer, which Initialize sets.
            if (menucontrol == null) return null;
            // The added control is cast to CommandBarButton because FaceId, set below, is a
            // button-only property.
            CommandBarButton control = menucontrol.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true) as CommandBarButton;
            control.Tag = caption;
            control.Caption = localizer.GetText(caption, "");
            // FaceId selects one of the host's built-in icons by number.
            control.FaceId = faceid;
            return control;
        }

        /// <summary>
        /// 创建菜单栏和工具栏
        /// </summary>
        /// <param name="name">菜单栏或工具栏的名称</param>
        /// <returns>CommandBar菜单栏或工具栏对象</returns>
        public CommandBar FindOrAddBar(string name)
        {
            if (vbebars == null) return null;
            // A bar with this name is returned as it is. The indexer throws for an unknown name,
            // and only then is a temporary bar added.
            try
            {
                return vbebars[name];
            }
            catch { }
            // The bar is added with the default position and menu-bar setting and with Temporary
            // true. It is not made visible here.
            CommandBar bar = vbebars.Add(name, Type.Missing, Type.Missing, true);
            return bar;
        }

        /// <summary>
        /// 创建菜单栏和工具栏，使用false　and　NoCustomize的构造函数参数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public CommandBar AddBar(string name, MsoBarPosition position)
        {
            if (vbebars == null) return null;
            // Always adds a new bar, unlike FindOrAddBar. MenuBar false makes it an ordinary
            // toolbar, and Temporary is true. The bar is shown at once and locked with
            // msoBarNoCustomize so the user cannot change its controls.
            CommandBar bar = vbebars.Add(name, position, false, true);
            bar.Visible = true;
            bar.Protection = MsoBarProtection.msoBarNoCustomize;
            return bar;
        }

        /// <summary>
        /// 创建菜单栏和工具栏，使用全构造构造函数的参数
        /// 独立窗体的isReplaceActiveMenubar为false
        /// 可移动的固定windows菜单的position为MsoBarTop
        ///
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isReplaceActiveMenubar">菜单栏或工具栏是否使用替代的菜单栏</param>
        /// <param name="position"></param>
        /// <returns></returns>
        public CommandBar AddMenuBar(string name, bool isReplaceActiveMenubar, MsoBarPosition position)
        {
            if (vbebars == null) return null;
            // isReplaceActiveMenubar feeds the MenuBar argument, so true makes the new bar replace
            // the active menu bar. Unlike AddBar, visibility and protection are left as the host
            // sets them.
            CommandBar bar = vbebars.Add(name, position, isReplaceActiveMenubar, true);
            return bar;
        }

        /// <summary>
        /// 一次性删除自己生成的工具栏对象，
        /// 需要先安装删除Temporary工具栏对象中Temporary等于true的菜单项。
        /// </summary>
        /// <param name="name"></param>
        public void DeleteBar(string name)
        {
            if (vbebars == null) return;
            try
            {
                // Looking up an unknown name throws. The empty catch turns that, and any failure
                // inside Delete, into a silent no-op.
                CommandBar bar = vbebars[name];
                if (bar != null) bar.Delete();

            }
            catch { }
        }

        /// <summary>
        /// 删除标题相同的菜单项，然后删除命令栏
        /// </summary>
        /// <param name="bar"></param>
        /// <param name="caption"></param>
        /// <param name="deletecontrols"></param> 
        public void RemoveControlsByCaption(CommandBar bar, string caption, bool deletecontrols = true)
        {
            // Matching is done on the translated caption, not on the Tag key. A control labeled
            // while another language was active therefore does not match.
            caption = localizer.GetText(caption, "");
            // COM control collections are 1-based, and Count is read again on every pass of the
            // loop.
            for (int i = 1; i <= bar.Controls.Count; i++)
            {
                CommandBarControl item = bar.Controls[i];
                if (item != null)
                {
                    if (item.Caption == caption)
                    {
                        item.Delete(Type.Missing);
                    }
                }
            }
            // The bar itself is deleted after the loop in every case.
            bar.Delete();
        }

        /// <summary>
        ///  按照标题删除菜单项，
        /// </summary>
        /// <param name="bar"></param>
        /// <param name="captionid"></param>
        /// <param name="deletecontrols"></param>
        public void RemoveMatchingControls(CommandBar bar, string captionid, bool deletecontrols = false)
        {
            //按照索引倒序，因为正序删除后Controls.Count会发生变化
            string caption = localizer.GetText(captionid, "");
            // At most one control is removed: the first match found from the end, after which
            // break stops the loop. With matching buttons at positions 2 and 4, only position 4 is
            // deleted.
            for (int i = bar.Controls.Count; i > 0; i--)
            {
                // Only popups and buttons are compared. Combo boxes, edit boxes and other control
                // types are passed over.
                if (bar.Controls[i] is CommandBarPopup)
                {
                    //菜单项
                    CommandBarPopup command = bar.Controls[i] as CommandBarPopup;
                    if (command != null)
                    {
                        if (command.Caption == caption)
                        {
                            // When deletecontrols is true, the popup's children are deleted one by
                            // one, last first, before the popup itself. Otherwise the popup is
                            // deleted with its children still attached.
                            if (deletecontrols)
                            {
                                //倒序删除
                                int total = command.Controls.Count;
                                for (int j = total; j > 0; j--) command.Controls[j].Delete(Type.Missing);
                            }
                            command.Delete(Type.Missing);
                            break;
                        }
                    }
                }
                else if (bar.Controls[i] is CommandBarButton)
                {
                    CommandBarButton command = bar.Controls[i] as CommandBarButton;
                    if (command != null)
                    {
                        if (command.Caption == caption)
                        {
                            command.Delete(Type.Missing);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  更新菜单项名称, 实际意思是重设菜单项名称
        /// </summary>
        /// <param name="bar">Commmand bar</param>
        /// <param name="captionid">菜单项空子菜单对象的标题文本</param>
        public void RefreshCaptionsByTag(CommandBar bar, string captionid)
        {
            // Only controls whose Tag equals captionid are relabeled, and a popup must also be
            // visible to be relabeled.
            for (int i = 1; i <= bar.Controls.Count; i++)
            {
                // The Controls collection is fetched again on each pass, so both it and the
                // control can be handed to OleInterop.ReleaseComObject at the end of that same
                // pass.
                CommandBarControls ctrls = bar.Controls;
                CommandBarControl command = ctrls[i];
                if (command is CommandBarPopup)
                {
                    CommandBarPopup popup = command as CommandBarPopup;
                    if ((popup != null) && (popup.Tag == captionid) && popup.Visible)
                    {
                        //菜单项
                        CommandBarControls cl = popup.Controls;
                        int total = cl.Count;
                        for (int j = total; j > 0; j--)
                        {
                            CommandBarControl item = cl[j];
                            // Inside a matching popup, nested popups are relabeled through
                            // LocalizePopup and direct buttons from their own Tag. Every other
                            // child type keeps its text.
                            switch (item.Type)
                            {
                                case MsoControlType.msoControlPopup:
                                    CommandBarPopup popupitem = item as CommandBarPopup;
                                    LocalizePopup(popupitem);
                                    break;
                                case MsoControlType.msoControlButton:
                                    CommandBarButton itembutton = item as CommandBarButton;
                                    itembutton.Caption = localizer.GetText(itembutton.Tag, "");
                                    break;
                            }
                        }
                        OleInterop.ReleaseComObject(cl);
                        // Hiding the popup, changing its caption and showing it again makes the
                        // bar display the new text, the same step the button branch takes.
                        popup.Visible = false;
                        popup.Caption = localizer.GetText(popup.Tag, "");
                        popup.Visible = true;
                    }
                }
                else if (command is CommandBarButton)
                {
                    CommandBarButton button = command as CommandBarButton;
                    if (button.Tag == captionid)
                    {
                        //按钮，重新设置Visible属性，使修改生效
                        button.Visible = false;
                        button.Caption = localizer.GetText(button.Tag, "");
                        button.Visible = true;
                    }
                }
                OleInterop.ReleaseComObject(command);
                OleInterop.ReleaseComObject(ctrls);
            }
        }
        //遍历命令栏下所有子菜单
        public void LocalizeBar(CommandBar bar)
        {
            // Unlike RefreshCaptionsByTag, this relabels every control on the bar without
            // filtering by Tag. Hidden popups are skipped together with their whole subtree, while
            // buttons are relabeled whether visible or not.
            for (int i = 1; i <= bar.Controls.Count; i++)
            {
                CommandBarControls ctrls = bar.Controls;
                CommandBarControl command = ctrls[i];
                switch (command.Type)
                {
                    case MsoControlType.msoControlPopup:
                        CommandBarPopup popup = command as CommandBarPopup;
                        if (popup.Visible)
                        {
                            LocalizePopup(popup);
                            popup.Visible = false;
                            popup.Caption = localizer.GetText(popup.Tag, "");
                            popup.Visible = true;
                        }
                        break;
                    case MsoControlType.msoControlButton:
                        CommandBarButton button = command as CommandBarButton;
                        //更新
                        button.Caption = localizer.GetText(button.Tag, "");
                        break;
                    case MsoControlType.msoControlComboBox:
                        CommandBarComboBox combo = command as CommandBarComboBox;
                        for (int j = 1; j <= combo.ListCount; j++)
                        {
                            // Combo box items have no Tag, so each item's key is built from a
                            // fixed prefix and its 1-based position; item 3 uses the key
                            // VBEDemoComboxItem3. The item's current text is passed as the second
                            // argument.
                            combo[j] = localizer.GetText(string.Concat("VBEDemoComboxItem", j.ToString()), combo[j]);
                        }
                        break;
                    case MsoControlType.msoControlDropdown:
                        CommandBarComboBox comb = command as CommandBarComboBox;
                        for (int j = 1; j <= comb.ListCount; j++)
                        {
                            // Dropdown items use the VBEDemoDropItem prefix in the same way, so
                            // item 2 is looked up as VBEDemoDropItem2.
                            comb[j] = localizer.GetText(string.Concat("VBEDemoDropItem", j.ToString()), comb[j]);
                        }
                        break;
                    case MsoControlType.msoControlEdit:
                        // Edit boxes and any control type not listed keep their text.
                        break;
                }
                OleInterop.ReleaseComObject(command);
                OleInterop.ReleaseComObject(ctrls);
            }
        }
        /// <summary>
        /// Relabels a popup's whole subtree. Children are visited from last to first, and nested
        /// popups recurse before their own caption is set, so the deepest captions change first. A
        /// null popup, as a failed cast would give, returns at once.
        /// </summary>
        private void LocalizePopup(CommandBarPopup popup)
        {
            if (popup == null) return;
            CommandBarControls cl = popup.Controls;
            int total = cl.Count;
            for (int j = total; j > 0; j--)
            {
                CommandBarControl item = cl[j];
                switch (item.Type)
                {
                    case MsoControlType.msoControlPopup:
                        CommandBarPopup popupitem = item as CommandBarPopup;
                        LocalizePopup(popupitem);
                        break;
                    case MsoControlType.msoControlButton:
                        CommandBarButton button = item as CommandBarButton;
                        //更新
                        button.Caption = localizer.GetText(button.Tag, "");
                        break;
                    case MsoControlType.msoControlComboBox:
                        CommandBarComboBox combo = item as CommandBarComboBox;
                        for (int i = 1; i <= combo.ListCount; i++)
                        {
                            combo[i] = localizer.GetText(string.Concat("VBEDemoComboxItem", i.ToString()), combo[i]);
                        }
                        break;
                    case MsoControlType.msoControlDropdown:
                        CommandBarComboBox comb = item as CommandBarComboBox;
                        if (item.Type == MsoControlType.msoControlDropdown)
                        {
                            for (int i = 1; i <= comb.ListCount; i++)
                            {
                                comb[i] = localizer.GetText(string.Concat("VBEDemoDropItem", i.ToString()), comb[i]);
                            }
                        }
                        break;
                    case MsoControlType.msoControlEdit:
                        break;
                }
                // Each visited child is handed to OleInterop.ReleaseComObject once it has been
                // read, and the collection follows after the loop.
                OleInterop.ReleaseComObject(item);
            }
            OleInterop.ReleaseComObject(cl);
            // The popup's own caption is set only after all its children are done. No Visible
            // toggle happens here; the callers do that themselves.
            popup.Caption = localizer.GetText(popup.Tag, "");
        }
        #endregion
        #region 查询菜单
        /// <summary>
        /// 查找菜单栏和工具栏中的菜单项和工具条控件.
        /// </summary>
        /// <param name="id">传入控件的id 属性值</param>
        /// <param name="isVisible">true 是否只找Visible为True; false 不管Visible的值</param>
        /// <returns>赋值菜单项&控件对象</returns>
        public CommandBarControl FindControlById(int id, bool isVisible = false)
        {
            // FindControl searches every bar in the collection and returns a single control. With
            // isVisible true, only visible controls are considered. Tag is never used as a filter.
            // Returns null until Initialize has run.
            return (vbebars == null) ? null : vbebars.FindControl(Type.Missing, id, Type.Missing, isVisible);
        }
        public CommandBarControl FindControlByTypeAndId(MsoControlType type, int id, bool isVisible = false)
        {
            // Same search as FindControlById, but also narrowed to one control type.
            return (vbebars == null) ? null : vbebars.FindControl(type, id, Type.Missing, isVisible);
        }
        /// <summary>
        /// 查找菜单栏和工具栏中的菜单项和工具条控件.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id">传入控件的id 属性值</param>
        /// <param name="isVisible">true 是否只找Visible为True; false 不管Visible的值</param>
        /// <returns>赋值菜单项&控件对象集合</returns>
        public CommandBarControls FindControlsByTypeAndId(MsoControlType type, int id, bool isVisible = false)
        {
            // FindControls returns every matching control as a collection instead of only the
            // first. It also returns null until Initialize has supplied the bars collection.
            return vbebars == null ? null : vbebars.FindControls(type, id, Type.Missing, isVisible);
        }
        #endregion
        #endregion

        #region 辅助函数
        /// <summary>
        /// 释放COM对象
        /// </summary>
        /// <param name="comObject">Object to be released</param>
        /// <returns></returns>
        private int ReleaseComObject(object comObject)
        {
            // Marshal.GetIUnknownForObject adds a reference to the object, and Marshal.Release
            // drops that reference again. The object is then passed to
            // OleInterop.ReleaseComObject, whose result this method returns.
            System.IntPtr pointer = Marshal.GetIUnknownForObject(comObject);
            Marshal.GetObjectForIUnknown(pointer);
            Marshal.Release(pointer);
            return OleInterop.ReleaseComObject(comObject);
        }
        #endregion
    }
}
