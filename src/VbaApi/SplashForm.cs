using System.Windows.Forms;
using System.Drawing;
using System;

namespace VbaApi
{
    /// <summary>
    /// Wraps a borderless modal form that shows an image. A click anywhere on it closes the form.
    /// </summary>
    internal class SplashForm : IDisposable
    {
        // _isDisposed는 IDisposable.Dispose가 두 번 이상 실행되지 않도록 설정
        private bool _isDisposed = false;
        private Form mf = null;
        public SplashForm(Image img, string info = "")
        {
            mf = new Form();//定义窗体
            mf.ShowInTaskbar = false;//窗体不在windows管理的任务栏上显示
            mf.FormBorderStyle = FormBorderStyle.None;//定义窗体中无任何边框
            mf.Width = 600;
            mf.Height = 300;
            mf.StartPosition = FormStartPosition.CenterScreen;
            
            mf.BackgroundImage = img;    //窗体背景图片定义为img
            mf.WindowState = FormWindowState.Normal; //窗体状态为正常
            mf.BackgroundImageLayout = ImageLayout.Center; //窗体背景图片布局为窗体中心
            mf.MouseClick += new MouseEventHandler(this.form_MouseClick); 
            
            if (info != null && info.Length > 0)
            {
                // The text is drawn onto the caller's image itself. It stays on that image, and
                // text from repeated constructions stacks up. Indexed-pixel images make
                // Graphics.FromImage throw.
                using(Graphics gp = Graphics.FromImage(img))//为背景图片定义graphics变量
                {
                    // The text sits 20 pixels above the image's bottom edge. For a 300-pixel-high
                    // image it is drawn at y = 280.
                    gp.DrawString(info, SystemFonts.DefaultFont, Brushes.White, 6f, img.Height - 20);
                }
            }
            
            mf.Paint += new PaintEventHandler(this.form_border); 
        }

        /// <summary>
        /// This overload uses a fixed screen position and a height of 310. It leaves ShowInTaskbar
        /// at its default of true.
        /// </summary>
        public SplashForm(Image img, System.Drawing.Point location, string info = "")//Point是结构类
        {
            mf = new Form();
            mf.FormBorderStyle = FormBorderStyle.None;
            mf.Width = 600;
            mf.Height = 310;
            mf.StartPosition = FormStartPosition.Manual;
            mf.Location = location;

            mf.BackgroundImage = img;
            mf.WindowState = FormWindowState.Normal;
            mf.BackgroundImageLayout = ImageLayout.Center;
            mf.MouseClick += new MouseEventHandler(this.form_MouseClick);

            if (info != null && info.Length > 0)
            {
                using (Graphics gp = Graphics.FromImage(img))//为背景图片定义graphics变量
                {
                    gp.DrawString(info, SystemFonts.DefaultFont, Brushes.White, 6f, img.Height - 20);
                }
            }

            mf.Paint += new PaintEventHandler(this.form_border);
        }


        private void form_border(object sender, PaintEventArgs e)
        {
            // The border is a 2-pixel line on all four sides of the full form size.
            System.Drawing.Rectangle recBody = new System.Drawing.Rectangle(0, 0, mf.Width, mf.Height);//定义矩形
            ControlPaint.DrawBorder(e.Graphics, recBody,//利用ControlPaint.DrawBorder 来绘出控制项的边框
                System.Drawing.Color.MediumTurquoise, 2, ButtonBorderStyle.Solid,//左边
                System.Drawing.Color.MediumTurquoise, 2, ButtonBorderStyle.Solid,//上边
                System.Drawing.Color.MediumTurquoise, 2, ButtonBorderStyle.Solid,//右边
                System.Drawing.Color.MediumTurquoise, 2, ButtonBorderStyle.Solid);//底边
        }

        /// <summary>
        /// 调用范式：使用using引导块
        /// using(SplashForm splash = new SplashForm(img, info))
        /// {
        ///     splash.ShowSplash();
        /// }
        /// </summary>
        public void ShowSplash()
        {
            // This call blocks until a click closes the form.
            mf.ShowDialog();
        }

        private void form_MouseClick(object sender, MouseEventArgs e)
        {
            // Closing a form shown with ShowDialog does not dispose it, so Dispose is still
            // needed.
            mf.Close(); //当鼠标点击一下，关闭窗体
        }

        /// <summary>
        /// 公共dispose模式IDisposable接口模式，释放窗体所占用的资源。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 析构函数，预防未调用Dispose时资源未被释放。
        /// </summary>
        ~SplashForm()
        {
            Dispose(false);
        }

        /// <summary>
        /// disposing为true时关闭并释放窗体；确保重复调用安全。
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // _isDisposed 检查是否已进行 Dispose 的布尔字段
            if (_isDisposed) return;
            // The form is touched only on an explicit Dispose. During finalization it may already
            // have been collected.
            if (disposing)
            {
                bool _isInitialized = (mf != null);
                if (_isInitialized)
                {
                    mf.Close();
                    mf.Dispose();
                    mf = null;
                }
            }
            _isDisposed = true;
        }
    }
}
