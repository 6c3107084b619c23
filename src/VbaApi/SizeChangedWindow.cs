using System;
using System.Windows.Forms;

namespace VbaApi
{
    //補捉子窗體縮放

     class SizeChangedWindow : NativeWindow    
    {
        /// <summary>
        /// WM_SIZE message id. Only this message raises SizeChanged; every other message passes
        /// straight through.
        /// </summary>
        public const int WmSize = 5; //5 is WM_SIZE

        //重寫一個方法來監聽訊息
        protected override void WndProc(ref Message m)
        {  

            //assign the size changed event
            if (m.Msg == WmSize)
            {
                //if listeners are available notify them
                if(SizeChanged != null)
                {
                    SizeChanged(this, new EventArgs());
                }
            }
            // Base processing runs for every message after listeners are notified, so the window
            // still gets its default handling, WM_SIZE included.
            base.WndProc(ref m);
        }

        //Add a controle changed event
        public event EventHandler SizeChanged;

        //contructors
        public SizeChangedWindow(IntPtr handle)
        {
            this.AssignHandle(handle);
        }

        /// <summary>
        /// Subclasses the control's own window. It attaches now if the handle exists, and again
        /// whenever HandleCreated fires, so a recreated handle is followed.
        /// </summary>
        public SizeChangedWindow(UserControl control)
        {
            //Whether the handle has been created or not
            if (control.IsHandleCreated)
                this.AssignHandle(control.Handle);
            control.HandleCreated += new EventHandler(OnControlHandleCreated);
            // Releasing on destroy stops this wrapper from holding a handle the control no longer
            // owns.
            control.HandleDestroyed += new EventHandler(OnControlHandleDestroyed);
        }

        //assign the handle after a handle has been created
        internal void OnControlHandleCreated(object sender, EventArgs e)
        {
            AssignHandle(((UserControl)sender).Handle);
        }

        //release the handle when the handle is destroyed
        internal void OnControlHandleDestroyed(object sender, EventArgs e)
        {
            ReleaseHandle();
        }
    }
}
