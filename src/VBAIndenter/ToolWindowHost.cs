/*
 * Hosts a WinForms control inside a native VBA editor tool window and keeps it sized to that
 * window's parent. InitListener subclasses a native window through SizeChangedWindow, so each
 * WM_SIZE calls AdjustSize, which copies the parent's client rectangle into this control's size.
 * AddUserControl docks a child to fill the host and resizes once. F3 keydowns are routed to the
 * overridable KeyPressed before normal preview handling, and the helper methods walk up the native
 * parent chain, reading class names into 256-character buffers.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace VBAIndenter
{

    [ComVisible(true)]
    public class ToolWindowHost : UserControl
    {
        const int WM_KEYDOWN = 0x100;
        /// <summary>
        /// Null until the first InitListener call; ReleaseNativeWindowsHandle leaves it set, so a
        /// later InitListener does not hook again.
        /// </summary>
        VbaApi.SizeChangedWindow _sizeListener;

        [DllImport("user32.dll")]
        static extern IntPtr GetParent(IntPtr hWnd);
      
        [DllImport("user32.dll")]
        static extern bool GetClientRect(IntPtr hWnd, ref ClientRect lpRect);

        [StructLayout(LayoutKind.Sequential)]
        private struct ClientRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        public ToolWindowHost() { }

        /// <summary>
        /// Hooks the given native window only while _sizeListener is null, so later calls with
        /// another handle are ignored. Each WM_SIZE on that window refits this control to its
        /// parent.
        /// </summary>
        public void InitListener(IntPtr handle)
        {
            if (_sizeListener == null)
            {
                _sizeListener = new VbaApi.SizeChangedWindow(handle);
                _sizeListener.SizeChanged += nativeWindow_SizeChanged;
            }
        }

        public void ReleaseNativeWindowsHandle()
        {
            if (_sizeListener != null)
            {
                _sizeListener.SizeChanged -= nativeWindow_SizeChanged;
                // The handler is detached before ReleaseHandle ends the subclassing, so no further
                // WM_SIZE reaches AdjustSize.
                _sizeListener.ReleaseHandle();
            }
        }

        void nativeWindow_SizeChanged(object sender, EventArgs e)
        {
            AdjustSize();
        }

        public virtual void KeyPressed(Keys pressedKey) { }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN)
            {
                //' catch keydown event
                switch ((Keys)(int)m.WParam)
                {
                    // Only F3 is routed; every other key falls through untouched.
                    case Keys.F3:
                        //' manually route the keydown event
                        KeyPressed((Keys)(int)m.WParam);
                        break;
                }
            }

            // The base call runs even after KeyPressed, so F3 still continues through normal key
            // processing.
            return base.ProcessKeyPreview(ref m);
        }

        public virtual void Activate() { }

        public void AddUserControl(UserControl control)
        {
            //add user control to the tool window
            control.Dock = DockStyle.Fill;
            // Adding before AdjustSize lets the filled child take the host's new size in the same
            // pass.
            this.Controls.Add(control);
            
            //refresh the size of the application
            AdjustSize();
        }

        /// <summary>
        /// Adjusts the size.
        /// </summary>
        public void AdjustSize()
        {
            var parent = GetParent(this.Handle);
            
            ClientRect rect = new ClientRect();
            // When GetClientRect fails the size is kept but still repainted; a client rect of
            // 0,0,300,200 gives a 300 by 200 control.
            if (GetClientRect(parent, ref rect))
                this.Size = new System.Drawing.Size(rect.Right - rect.Left, rect.Bottom - rect.Top);
            // Passing true repaints child controls as well as the host.
            this.Invalidate(true);
        }

        public IntPtr ParentHandle(out string classname)
        {
            IntPtr hwnd = GetParent(this.Handle);
            StringBuilder buffer = new StringBuilder(256);
            VbaApi.NativeMethods.GetClassName(hwnd, buffer, buffer.Capacity);

            classname = buffer.ToString();
            return hwnd;
        }

        public IntPtr GrandParentHandle(out string classname)
        {
            var parent = GetParent(this.Handle);
            var gParent = GetParent(parent);
            StringBuilder buffer = new StringBuilder(256);
            VbaApi.NativeMethods.GetClassName(gParent, buffer, buffer.Capacity);
            
            classname = buffer.ToString();
            return gParent;
        }

        public void ResizeGrandParentWidth(int width)
        {
            var winParent = GetParent(this.Handle);
            var winGParent = GetParent(winParent);
            var buffer = new StringBuilder(256);
            VbaApi.NativeMethods.GetClassName(winGParent, buffer, buffer.Capacity);
            // Exact, case-sensitive match on the grandparent's class name; any other class leaves
            // the window untouched.
            var isFloating = buffer.ToString() == "VBFloatingPalette";
            var rectGParent = new VbaApi.NativeMethods.RECT();
            VbaApi.NativeMethods.GetWindowRect(winGParent, out rectGParent);
                 
            var rectParent = new VbaApi.NativeMethods.RECT();
            VbaApi.NativeMethods.GetClientRect(winParent, out rectParent);
            
            if (isFloating)
            {
                // Keeps left, top and height and replaces only the width, so top 100 and bottom
                // 500 keep a height of 400; false skips repainting, and AdjustSize then refits
                // this control.
                VbaApi.NativeMethods.MoveWindow(winGParent,
                                  rectGParent.left, rectGParent.top,
                                  width, rectGParent.bottom - rectGParent.top, false);

                this.AdjustSize();
            }
        }
    }
}
