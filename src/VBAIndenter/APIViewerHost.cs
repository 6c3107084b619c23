/*
 * A search panel hosted as a COM-visible WinForms control that lets the user look up API entries
 * (declares, constants and types) and view or copy their VB text. The constructor builds the
 * controls and fills the filter list. IsInitialized must then hand over a loaded dictionary,
 * because btnSearch_Click enumerates apiDic directly. A search fills the result list with matching
 * entries. Clicking a result writes its text variants into tbxContent, and the copy button puts
 * that text on the clipboard. InitListener separately hooks a native window's size changes so that
 * AdjustSize keeps the control matched to its parent's client area.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using ApiTextFile = WVBAIndenter.ApiData;

namespace VBAIndenter
{
    [Guid("AA04B8CE-9F7E-48FF-95DA-C9250D2ED74E")]
    [ComVisible(true)]
    [ProgId("APIViewer.Host")]
    public class APIViewerHost : UserControl
    {

        #region Properties
        /// <summary>
        /// Set to true by IsInitialized once a non-null dictionary arrives; nothing in this class
        /// resets it to false.
        /// </summary>
        internal bool initialized;
        /// <summary>
        /// Keys are read as dash-separated parts whose first letter selects the kind, and
        /// btnSearch_Click depends on that shape.
        /// </summary>
        private Dictionary<String, ApiTextFile.TxtApiInfo> apiDic;
        /// <summary>
        /// Stays null until InitListener runs; the null check there makes the subscription happen
        /// at most once.
        /// </summary>
        private VbaApi.SizeChangedWindow _hostWindow;
        /// <summary>
        /// Win32 key-down message id, compared against in ProcessKeyPreview.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        #endregion

        #region Controls
        private Button btnSearch = null;
        private ListBox lbxSearchresults;
        private TextBox tbxSearchText;
        private ComboBox cmbSearchfilter;
        private TextBox tbxContent;
        private Button btnCopy2Clipboard;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            btnSearch = new System.Windows.Forms.Button();
            lbxSearchresults = new System.Windows.Forms.ListBox();
            tbxSearchText = new System.Windows.Forms.TextBox();
            cmbSearchfilter = new System.Windows.Forms.ComboBox();
            tbxContent = new System.Windows.Forms.TextBox();
            btnCopy2Clipboard = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // btnSearch
            // 
            btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            btnSearch.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            btnSearch.Location = new System.Drawing.Point(154, 9);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new System.Drawing.Size(83, 24);
            btnSearch.TabIndex = 0;
            btnSearch.Text = "Search";
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += new System.EventHandler(btnSearch_Click);
            // 
            // lbxSearchresults
            // 
            lbxSearchresults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            lbxSearchresults.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            lbxSearchresults.FormattingEnabled = true;
            lbxSearchresults.ItemHeight = 17;
            lbxSearchresults.Location = new System.Drawing.Point(3, 66);
            lbxSearchresults.Name = "lbxSearchresults";
            lbxSearchresults.Size = new System.Drawing.Size(234, 242);
            lbxSearchresults.TabIndex = 4;
            lbxSearchresults.MouseClick += new System.Windows.Forms.MouseEventHandler(lbxSearchresults_MouseClick);
            // 
            // tbxSearchText
            // 
            tbxSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            tbxSearchText.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            tbxSearchText.ImeMode = System.Windows.Forms.ImeMode.Disable;
            tbxSearchText.Location = new System.Drawing.Point(3, 39);
            tbxSearchText.Name = "tbxSearchText";
            tbxSearchText.Size = new System.Drawing.Size(145, 23);
            tbxSearchText.TabIndex = 2;
            tbxSearchText.Text = "find text...";
            tbxSearchText.Enter += new System.EventHandler(tbxSearchText_Enter);
            // 
            // cmbSearchfilter
            // 
            cmbSearchfilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            cmbSearchfilter.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            cmbSearchfilter.FormattingEnabled = true;
            cmbSearchfilter.Location = new System.Drawing.Point(3, 9);
            cmbSearchfilter.Name = "cmbSearchfilter";
            cmbSearchfilter.Size = new System.Drawing.Size(145, 25);
            cmbSearchfilter.TabIndex = 6;
            // 
            // tbxContent
            // 
            tbxContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            tbxContent.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            tbxContent.Location = new System.Drawing.Point(3, 320);
            tbxContent.Multiline = true;
            tbxContent.Name = "tbxContent";
            tbxContent.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            tbxContent.Size = new System.Drawing.Size(233, 270);
            tbxContent.TabIndex = 5;
            // 
            // btnCopy2Clipboard
            // 
            btnCopy2Clipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            btnCopy2Clipboard.FlatStyle = System.Windows.Forms.FlatStyle.System;
            btnCopy2Clipboard.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            btnCopy2Clipboard.Location = new System.Drawing.Point(153, 39);
            btnCopy2Clipboard.Name = "btnCopy2Clipboard";
            btnCopy2Clipboard.Size = new System.Drawing.Size(83, 24);
            btnCopy2Clipboard.TabIndex = 3;
            btnCopy2Clipboard.Text = "Copy to clip";
            btnCopy2Clipboard.UseVisualStyleBackColor = true;
            btnCopy2Clipboard.Click += new System.EventHandler(btnCopy2Clipboard_Click);
            // 
            // APIViewerHost
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(btnCopy2Clipboard);
            Controls.Add(tbxContent);
            Controls.Add(cmbSearchfilter);
            Controls.Add(tbxSearchText);
            Controls.Add(lbxSearchresults);
            Controls.Add(btnSearch);
            Name = "UserControlHost";
            Size = new System.Drawing.Size(240, 600);
            ResumeLayout(false);
            PerformLayout();

        }



        #endregion

        #endregion

        public APIViewerHost()
        {
            initialized = false;
            components = null;
            InitializeComponent();
            // Overrides the Window back color that InitializeComponent set.
            this.BackColor = SystemColors.Control;
            //add filter entries 
            cmbSearchfilter.Items.Add("Declare");
            cmbSearchfilter.Items.Add("Const");
            cmbSearchfilter.Items.Add("Type");
            // Makes "Declare" the default, so a search always starts with a filter that the switch
            // in btnSearch_Click recognises.
            cmbSearchfilter.SelectedIndex = 0;
            // Limits the combo's Text to the three entries above, which must match the case labels
            // in btnSearch_Click exactly.
            cmbSearchfilter.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        #region initialization
        public void InitListener(IntPtr handle)
        {
            // Later calls are ignored while a listener exists.
            if (_hostWindow != null)
                return;
            _hostWindow = new VbaApi.SizeChangedWindow(handle);
            _hostWindow.SizeChanged += HandleResized;
            return;
        }

        /// <summary>
        /// Unsubscribes and releases the handle, but _hostWindow stays assigned, so a later
        /// InitListener call still returns without attaching.
        /// </summary>
        public void ReleaseNativeWindowsHandle()
        {
            if (_hostWindow == null) return;
            _hostWindow.SizeChanged -= HandleResized;
            _hostWindow.ReleaseHandle();
        }

        private void HandleResized(object sender, EventArgs e)
        {
            AdjustSize();
        }
        #endregion

        #region parent host message preview
        protected override bool ProcessKeyPreview(ref Message m)
        {
            bool msgHandled = false;
            if (m.Msg == WM_KEYDOWN)
            {
                // For WM_KEYDOWN, WParam carries the virtual-key code, so it casts straight to
                // Keys.
                var pressed = (Keys)m.WParam;
                switch (pressed)
                {
                    case Keys.Tab:
                        if (ModifierKeys == Keys.None)
                        {
                            // Arguments mean forward, tab stops only, include nested controls, and
                            // wrap past the last control.
                            SelectNextControl(ActiveControl, true, true, true, true);
                            // Marking Tab as handled keeps the base preview from processing it as
                            // well.
                            msgHandled = true;
                        }
                        else if (ModifierKeys == Keys.Shift)
                        {
                            SelectNextControl(ActiveControl, false, true, true, true);
                            msgHandled = true;
                        }
                        break;

                    case Keys.Enter:
                        // Enter starts a search but leaves msgHandled false, so the base preview
                        // still sees the key.
                        btnSearch.PerformClick();
                        break;
                }
            }

            if (!msgHandled)
            {
                msgHandled = base.ProcessKeyPreview(ref m);
            }

            return msgHandled;
        }
        #endregion

        #region UI stuff

        /// <summary>
        /// Docks the given control to fill this host, then resizes to the parent right away.
        /// </summary>
        internal void ControlVisible(UserControl control)
        {
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            AdjustSize();
        }

        #endregion

        #region load data
        /// <summary>
        /// Returns true once the loader's dictionary is non-null; initialized never goes back to
        /// false here.
        /// </summary>
        internal bool IsInitialized(VbaApi.ApiDatabase database)
        {
            //data loaded
            apiDic = database.ApiInfos;
            if (apiDic != null)
            {
                initialized = true;
            }
            return initialized;
        }
        #endregion

        #region win32 helper function
        /// <summary>
        /// Sizes this control to the parent's client area. For example, a client rect of left 0,
        /// right 300, top 0, bottom 500 gives 300x500. If GetClientRect fails, the size is kept but
        /// the control is still repainted.
        /// </summary>
        public void AdjustSize()
        {
            IntPtr parent = VbaApi.NativeMethods.GetParent(Handle);
            VbaApi.NativeMethods.RECT clientRect = new VbaApi.NativeMethods.RECT();
            if (VbaApi.NativeMethods.GetClientRect(parent, out clientRect))
                this.Size = new System.Drawing.Size(clientRect.right - clientRect.left, clientRect.bottom - clientRect.top);
            Invalidate();
        }
        #endregion

        #region buttons , textbox and list events
        private void btnSearch_Click(object sender, EventArgs e)
        {
            var input = tbxSearchText.Text.Trim();
            // A blank query returns before clearing, so the previous results stay on screen.
            if (input.Length == 0) return;
            lbxSearchresults.Items.Clear();
            tbxContent.Clear();
            string filter = cmbSearchfilter.Text;
            string keyword = string.Empty;
            List<ApiTextFile.TxtApiInfo> found = new List<ApiTextFile.TxtApiInfo>();
            // apiDic must already have been set by IsInitialized.
            foreach (string key in apiDic.Keys)
            {
                // For a key such as "d-a-b", values[2] is "b". Const and type keys use values[1].
                string[] values = key.Split(new char[] { '-' });
                switch (filter)
                {
                    case "Declare":
                        // break leaves the switch and falls through to the match test; continue
                        // skips keys of other kinds.
                        if (key.StartsWith("d")) { keyword = values[2]; break; }
                        continue;
                    case "Const":
                        if (key.StartsWith("c")) { keyword = values[1]; break; }
                        continue;
                    case "Type":
                        if (key.StartsWith("t")) { keyword = values[1]; break; }
                        continue;
                }

                // Case-insensitive substring test: input "send" matches the keyword "SendMessage".
                if (keyword.ToLower().Contains(input.ToLower()))
                {
                    // Results keep the dictionary's enumeration order.
                    found.Add(apiDic[key]);
                }
            }
            if (found.Count > 0)
            {
                // BeginUpdate/EndUpdate batch the additions into one redraw.
                lbxSearchresults.BeginUpdate();
                foreach (ApiTextFile.TxtApiInfo api in found)
                {
                    lbxSearchresults.Items.Add(api);
                }
                lbxSearchresults.EndUpdate();
            }

        }

        private void lbxSearchresults_MouseClick(object sender, MouseEventArgs e)
        {
            tbxContent.Clear();
            // IndexFromPoint returns -1 for a click below the last item, which clears the
            // selection, and the check below then leaves the content box empty.
            int index = lbxSearchresults.IndexFromPoint(e.X, e.Y);
            lbxSearchresults.SelectedIndex = index;
            string content = string.Empty;
            if (lbxSearchresults.SelectedIndex == -1) return;
            ApiTextFile.TxtApiInfo selected = lbxSearchresults.SelectedItem as ApiTextFile.TxtApiInfo;
            if (selected.VBContents != null)
            {
                if (selected.VBContents.Length > 0)
                {
                    // Entries whose text starts with "const" are shown without the x86 label.
                    if (selected.VBContents.ToLower().StartsWith("const"))
                        content = String.Concat(content, selected.VBContents, Environment.NewLine, Environment.NewLine);
                    else
                        content = string.Concat(content, "'x86", Environment.NewLine, selected.VBContents, Environment.NewLine, Environment.NewLine);
                }

                // The 64-bit text is added only when it differs from VBContents, so identical
                // variants appear once.
                if (selected.VBPtrSafeContents != null && selected.VBPtrSafeContents.Length > 0 && selected.VBPtrSafeContents != selected.VBContents)
                    content = String.Concat(content, "'x64", Environment.NewLine, selected.VBPtrSafeContents, Environment.NewLine, Environment.NewLine);
                if (selected.VBPtrSafeWin32Contents != null && selected.VBPtrSafeWin32Contents.Length > 0 && selected.VBPtrSafeWin32Contents != selected.VBContents)
                    content = String.Concat(content, "'x86", Environment.NewLine, selected.VBPtrSafeWin32Contents, Environment.NewLine, Environment.NewLine);
            }
            else
            {
                // With no VBContents, both pointer-safe variants are shown when present; the last
                // one gets no trailing blank lines.
                if (selected.VBPtrSafeContents != null && selected.VBPtrSafeContents.Length > 0)
                    content = String.Concat(content, "'x64", Environment.NewLine, selected.VBPtrSafeContents, Environment.NewLine, Environment.NewLine);
                if (selected.VBPtrSafeWin32Contents != null && selected.VBPtrSafeWin32Contents.Length > 0)
                    content = String.Concat(content, "'x86", Environment.NewLine, selected.VBPtrSafeWin32Contents);
            }
            tbxContent.Text = content;
        }

        private void btnCopy2Clipboard_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText rejects null or empty text, so an empty box is skipped.
            if (!string.IsNullOrEmpty(tbxContent.Text))
                Clipboard.SetText(tbxContent.Text);
        }
        #endregion

        /// <summary>
        /// marquee select text
        /// </summary>
        void tbxSearchText_Enter(object sender, System.EventArgs e)
        {
            // Deferring SelectAll lets it run after the focus change has finished, so the whole
            // search text ends up selected.
            BeginInvoke(new Action(() => { tbxSearchText.SelectAll(); }));
                    
        }
    }
}
