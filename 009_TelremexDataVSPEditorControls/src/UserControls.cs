/*
 * Provides two WinForms user-control bases: a generic one that exposes its parent as a typed
 * control, and one that fakes a translucent background with an optional rectangular border. Each
 * change to BackColor, BorderColor or Opacity rebuilds the shared brush and pen from the stored
 * colour and opacity, then repaints. On paint, the background is first filled with the parent's
 * colour. Next, every visible sibling that sits behind this control and overlaps it is copied in,
 * and a fill with the translucent brush goes over that. The border is drawn last and sits one
 * pixel inside the client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    /// <summary>
    /// Descript a base users control.
    /// </summary>
    /// <typeparam name="PCtrl">The parent of the user control</typeparam>
    public abstract class UserControlBase<PCtrl> : UserControlBase where PCtrl : Control
    {
        /// <summary>
        /// 初始化用户控件
        /// </summary>
        public UserControlBase()
            : base()
        { }

        /// <summary>
        /// 初始化用户控件
        /// </summary>
        /// <param name="parent">初始化后的父控件</param>
        public UserControlBase(PCtrl parent)
            : base(parent)
        { }

        /// <summary>
        /// 获取或设置用户控件的父控件
        /// </summary>
        public new PCtrl Parent
        {
            // The as cast yields null when the parent is missing or is not a PCtrl, so callers
            // must check for null.
            get { return base.Parent as PCtrl; }
            set { base.Parent = value; }
        }
    }

    /// <summary>
    /// 支持带透明背景的自定义用户控件
    /// </summary>
    public class UserControlWithTransparency : UserControlBase
    {
        /// <summary>
        /// This is the border rectangle in client coordinates, kept one pixel inside the client
        /// area; it is rebuilt on every resize.
        /// </summary>
        Rectangle rectangle;
        Pen borderPen;
        SolidBrush brushBg;
        double opacity = 1.0;
        int borderWidth = 1;
        Color borderColor = Color.Black;
        Color backColor = Color.Transparent;
        bool showBorder = true;

        /// <summary>
        /// 初始化 UserControlWithTransparency 类的新实例
        /// </summary>
        public UserControlWithTransparency()
        {
            // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer route all drawing through
            // the overrides below into one buffered pass, and SupportsTransparentBackColor permits
            // the Transparent colour set next.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
                true);
            UpdateStyles();
            // This sets the underlying control colour, while the overriding property below only
            // stores its own field.
            base.BackColor = Color.Transparent;
            // A 150x150 client area gives (0,0,149,149), which Inflate(-1,-1) turns into
            // (1,1,147,147).
            rectangle = new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y
                , this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
            rectangle.Inflate(-1, -1);
            borderPen = new Pen(borderColor, borderWidth);
            brushBg = new SolidBrush(this.backColor);
        }

        #region 属性

        /// <summary>
        /// 获取或设置控件的背景色
        /// </summary>
        public override Color BackColor
        {
            get { return backColor; }
            set
            {
                // Setting an equal value returns before the brush is rebuilt and the control
                // repaints.
                if (value == backColor)
                {
                    return;
                }
                backColor = value;
                InitBrshBg();
                this.UpdateStyles();
                this.Refresh();
            }
        }

        /// <summary>
        /// 获取或设置控件的边框色
        /// </summary>
        public virtual Color BorderColor
        {
            get { return borderColor; }
            set
            {
                if (value == borderColor)
                {
                    return;
                }
                borderColor = value;
                InitBorderPen();
                this.UpdateStyles();
                this.Refresh();
            }
        }

        /// <summary>
        /// 获取或设置控件的边框宽度
        /// </summary>
        public virtual int BorderWidth
        {
            get { return borderWidth; }
            set
            {
                if (value == borderWidth)
                {
                    return;
                }
                borderWidth = value;
                // The width goes straight onto the existing pen, because width does not depend on
                // opacity.
                borderPen.Width = borderWidth;
                this.Refresh();
            }
        }

        /// <summary>
        /// 获取或设置一个标志，指明给定控件是否应绘制边框
        /// </summary>
        public virtual bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                if (value == showBorder)
                {
                    return;
                }
                showBorder = value;
                this.UpdateStyles();
                this.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the opacity percent of the control
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( System.Windows.Forms.OpacityConverter ) )]
        [System.ComponentModel.Browsable( true )]
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Always )]
        [System.ComponentModel.DefaultValue( 1.0D )]
        [System.ComponentModel.Category( "Control Style" )]
        [System.ComponentModel.Description( "Set the opacity percentage of the control." )]
        public virtual double Opacity
        {
            get { return opacity; }
            set
            {
                // This comparison uses the raw value, before the clamp below.
                if (value == opacity)
                {
                    return;
                }
                opacity = value;
                // The value is clamped to the range 0 to 1, so 1.5 is stored as 1 and -0.2 as 0.
                if (opacity < 0)
                {
                    opacity = 0;
                }
                else if (opacity > 1)
                {
                    opacity = 1;
                }
                InitBrshBg();
                // Opacity feeds the alpha of both the brush and the pen, so both are rebuilt.
                InitBorderPen();
                this.UpdateStyles();
                this.Refresh();
            }
        }

        #endregion // 属性

        #region 重写的方法

        /// <summary>
        /// 绘制控件背景时由系统调用
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base painter reads the overridden BackColor, so the field briefly holds the
            // parent's colour to make the base fill match the parent; it is restored before the
            // translucent layers are drawn.
            Color tempBackColor = backColor;
            backColor = this.Parent.BackColor;
            base.OnPaintBackground(e);
            backColor = tempBackColor;
            DrawBackground(e.Graphics);
        }

        /// <summary>
        /// 控件被重绘是由系统调用
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The border is drawn after the base paint so it stays on top of the content.
            base.OnPaint(e);
            if (showBorder)
            {
                DrawBorder(e.Graphics);
            }
        }

        /// <summary>
        /// 控件的大小发生改变后由系统调用
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // This repeats the constructor's calculation so the border follows the new size.
            rectangle = new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y
                , this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
            rectangle.Inflate(-1, -1);
            Invalidate();
        }

        /// <summary>
        /// 绘制控件的边框
        /// </summary>
        /// <param name="g">要在其上进行绘图的设备背景</param>
        public virtual void DrawBorder(Graphics g)
        {
            g.DrawRectangle(borderPen, rectangle);
        }

        /// <summary>
        /// 绘制控件的背景
        /// </summary>
        /// <param name="g">要在其上进行绘图的设备背景</param>
        public virtual void DrawBackground(Graphics g)
        {
            if (this.Parent != null)
            {// 绘制与此控件相交的其他控件
                Control control;
                // In the parent's collection a lower index is nearer the front, so only siblings
                // after this control lie behind it.
                int parentStartIndex = this.Parent.Controls.GetChildIndex(this) + 1;
                // The loop starts with the backmost sibling so that nearer siblings cover it. For
                // example, with this control at index 0 of three, it draws index 2 and then index
                // 1.
                for (int i = this.Parent.Controls.Count - 1; i >= parentStartIndex; i--)
                {
                    control = this.Parent.Controls[i];
                    // Both Bounds values are in the parent's coordinates, so this tests the actual
                    // on-screen overlap.
                    if (control.Bounds.IntersectsWith(this.Bounds) && control.Visible)
                    {
                        Bitmap mp = new Bitmap(control.Width, control.Height, g);
                        control.DrawToBitmap(mp, control.ClientRectangle);
                        // The sibling's offset from this control moves the origin for the draw,
                        // and the opposite translation afterwards restores it for the next sibling
                        // and for the final fill.
                        g.TranslateTransform(control.Left - this.Left, control.Top - this.Top);
                        g.DrawImageUnscaled(mp, Point.Empty);
                        g.TranslateTransform(this.Left - control.Left, this.Top - control.Top);
                        mp.Dispose();
                    }
                }
            }

            // The fill goes over the copied siblings, so its alpha decides how much of them shows
            // through.
            g.FillRectangle(brushBg, this.ClientRectangle);
        }

        /// <summary>
        /// 释放用户控件使用的资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A control that is already disposed skips the whole release. The pen and brush are
            // freed only on an explicit dispose.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    if (borderPen != null)
                    {
                        borderPen.Dispose();
                    }
                    if (brushBg != null)
                    {
                        brushBg.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }

        #endregion // 重写的方法

        #region 辅助方法

        private void InitBrshBg()
        {
            // Alpha is the colour's own alpha scaled by Opacity: an opaque colour at opacity 0.5
            // gives (int)127.5 = 127.
            brushBg.Color = Color.FromArgb((int)(backColor.A * opacity), backColor);
        }

        private void InitBorderPen()
        {
            // Unlike the background, this alpha ignores the border colour's own alpha: opacity 0.5
            // gives (int)127.5 = 127 whatever the colour's alpha.
            borderPen.Color = Color.FromArgb((int)(255 * opacity), borderColor);
        }

        #endregion // 辅助方法
    }
}
