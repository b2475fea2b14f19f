/*
 * A dotted, rounded-rectangle outline is shown around a body rectangle, and dragging it with the
 * left mouse button widens that body. The WideningActivatedStatus field picks the mode: 0 moves
 * the left edge and 1 moves the right edge. Each width or X change goes through the body setters,
 * which shift or resize the control by the same amount and rebuild the outline path. On release
 * inside the marker, the final X and width are written to the target control, then the marker
 * hides itself and clears the diagram's reference to it. Leaving the marker cancels the drag
 * without touching the target.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    /// <summary>
    /// Owns the pen and outline path it draws with and disposes both. The body rectangle is the
    /// outline's area, while the inherited client rectangle sets the hit region.
    /// </summary>
    public class WideningMarker : VirtualControlBase
    {
        #region Members

        /// <summary>
        /// Set only by a left press inside the marker; mouse moves are ignored until it is set.
        /// </summary>
        bool isMouseDown = false;
        /// <summary>
        /// Holds the negated offset from the press point to the body's top-left corner. Adding it
        /// to a later pointer position gives the spot where the body's origin would be if it
        /// followed the pointer.
        /// </summary>
        Point SR;
        /// <summary>
        /// Captured at press; the left-edge drag measures how far the origin has moved left from
        /// here.
        /// </summary>
        Point TL; // beginnig location
        Rectangle bodyRectangle;
        Pen ShadowPen;
        /// <summary>
        /// Dark grey at alpha 190 out of 255, so the outline is partly see-through.
        /// </summary>
        Color shadowColor = Color.FromArgb(190, 80, 80, 80);
        public int MinWidth = 100;
        /// <summary>
        /// Width at construction and the base for both drag modes: each new width is this value
        /// plus the drag distance, not the width at the last move.
        /// </summary>
        int initialWidth = 100;
        /// <summary>
        /// 0 drags the left edge and 1 (the default) drags the right edge. Mouse-up and mouse-leave
        /// set it to -1, after which moves do nothing and mouse-up no longer applies.
        /// </summary>
        public int WideningActivatedStatus = 1;
        GraphicsPath Path;
        /// <summary>
        /// Used as the width and height of each corner arc's bounding box.
        /// </summary>
        int radius = 20;
        VirtualControlBase controlTarget;

        #endregion

        #region Properties

        public virtual Rectangle BodyRectangle
        {
            get { return bodyRectangle; }
            set
            {
                SetBodyRectangle(value);
            }
        }

        public VirtualControlBase ControlTarget
        {
            get { return controlTarget; }
            set
            {
                SetControlTarget(value);
            }
        }

        /// <summary>
        /// Returns null when the painter is not an EntityDiagram, so callers guard the repaint
        /// calls with a null check.
        /// </summary>
        public EntityDiagram EntityDiagram
        {
            get { return (this.ControlPainter as EntityDiagram); }
            set { this.ControlPainter = value; }
        }

        #region Geometry

        public int BodyX
        {
            get { return bodyRectangle.X; }
            set { SetBodyX(value); }
        }

        public int BodyY
        {
            get { return bodyRectangle.Y; }
            set { SetBodyY(value); }
        }

        public int BodyHeight
        {
            get { return bodyRectangle.Height; }
            set { SetBodyHeight(value); }
        }

        public int BodyWidth
        {
            get { return bodyRectangle.Width; }
            set { SetBodyWidth(value); }
        }

        public int BodyLeft
        {
            get { return bodyRectangle.Left; }
        }

        public int BodyRight
        {
            get { return bodyRectangle.Right; }
        }

        public int BodyTop
        {
            get { return bodyRectangle.Top; }
        }

        public int BodyBottom
        {
            get { return bodyRectangle.Bottom; }
        }

        #endregion

        #endregion

        #region Methods

        public WideningMarker(VirtualControlBase c, Rectangle clientRect, Rectangle bodyRect)
        {
            this.ControlTarget = c;
            _clientRectangle = clientRect;
            // Assigned to the field directly, so no body-change handlers run and the control is
            // not shifted. The outline path is then built from this rectangle.
            this.bodyRectangle = bodyRect;
            initialWidth = bodyRect.Width;
            this.InitRegion();
            this.InitShadowPath();
        }

        protected override void OnLocationChanged(LocationChangedArgs e)
        {
            this.InitRegion();
        }

        /// <summary>
        /// A press outside the visible area or with another button leaves the marker idle.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (IsVisible(e.X, e.Y) && e.Button == MouseButtons.Left)
            {
                isMouseDown = true;
                SR = new Point(-(e.X - this.BodyX), -(e.Y - this.BodyY));
                TL = new Point(this.BodyX, this.BodyY);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Left-edge mode keeps the right edge in place. Example: initialWidth 100, TL.X 50,
            // pointer moved 30 px left gives evp.X 20 and newWidth 130, so X becomes 20 and the
            // right edge stays at 150.
            if ((WideningActivatedStatus == 0) && (this.isMouseDown))
            {
                Point evp = new Point(e.X, e.Y);
                evp.Offset(SR.X, SR.Y);
                int oldWidth = this.TL.X - evp.X;
                int newWidth = this.initialWidth + oldWidth;
                // When clamped, X is taken from the current right edge, read before the width
                // changes. With the right edge at 150 and MinWidth 100, X becomes 50.
                if (newWidth < MinWidth)
                {
                    evp.X = this.BodyRight - MinWidth;
                    newWidth = MinWidth;
                }
                if (newWidth != this.BodyWidth)
                {
                    if (this.Visible && (this.EntityDiagram != null))
                    {
                        // RepaintMovement is called with (true, false) before the change and
                        // (false, true) after it, once for the old geometry and once for the new.
                        this.EntityDiagram.RepaintMovement(this, true, false);
                    }
                    // Width is set before X; both setters also shift or resize the control itself.
                    this.BodyWidth = newWidth;
                    this.BodyX = evp.X;
                    if (this.Visible && (this.EntityDiagram != null))
                    {
                        this.EntityDiagram.RepaintMovement(this, false, true);
                    }
                }
            }
            else if ((WideningActivatedStatus == 1) && (this.isMouseDown))
            {
                Point evp = new Point(e.X, e.Y);
                evp.Offset(SR.X, SR.Y);
                // BodyX does not change in this mode, so this is the pointer's horizontal travel
                // since the press. Example: initialWidth 100 and a drag of 40 px right give a
                // width of 140; a drag of 30 px left gives 70, which is clamped to MinWidth.
                int offsetX = evp.X - this.BodyX;
                int newWidth = this.initialWidth + offsetX;
                if (newWidth < MinWidth)
                {
                    newWidth = MinWidth;
                }
                if (newWidth != this.BodyWidth)
                {
                    if (this.Visible && (this.EntityDiagram != null))
                    {
                        this.EntityDiagram.RepaintMovement(this, true, false);
                    }
                    this.BodyWidth = newWidth;
                    if (this.Visible && (this.EntityDiagram != null))
                    {
                        this.EntityDiagram.RepaintMovement(this, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// The drag is applied only if the button is released inside the marker while a drag is
        /// active and the mode is not already -1.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.IsVisible(e.X, e.Y) &&
                e.Button == MouseButtons.Left
                && this.isMouseDown
                && this.WideningActivatedStatus > -1)
            {
                this.isMouseDown = false;
                this.WideningActivatedStatus = -1;
                if (this.ControlTarget != null)
                {
                    this.ControlPainter.RepaintMovement(this.ControlTarget, true, false);
                    // An EntityDescriptor receives the result in its widening properties; any
                    // other target has its own X and Width moved.
                    if (this.ControlTarget is EntityDescriptor)
                    {
                        EntityDescriptor ed = this.ControlTarget as EntityDescriptor;
                        ed.WideningX = this.BodyX;
                        ed.WideningWidth = this.BodyWidth;
                    }
                    else
                    {
                        this.ControlTarget.X = this.BodyX;
                        this.ControlTarget.Width = this.BodyWidth;
                    }
                    this.Hide();
                    this.ControlPainter.RepaintMovement(this.ControlTarget, false, true);
                    // The target's repaint is again bracketed before and after the change, and the
                    // diagram drops its reference to this marker once it is done.
                    this.EntityDiagram.WideningMarker = null;
                }
            }
        }

        /// <summary>
        /// Cancels the drag: the target is never updated, and the marker repaints, hides and
        /// detaches from the diagram.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            this.isMouseDown = false;
            this.WideningActivatedStatus = -1;
            ControlPainter.RepaintMovement(this, true, true);
            this.Hide();
            this.EntityDiagram.WideningMarker = null;
        }

        /// <summary>
        /// Draws the outline path with the dotted pen in the shadow colour.
        /// </summary>
        protected override void OnPaintTop(Graphics g)
        {
            if (!_visible)
            {
                return;
            }
            
            ShadowPen.Color = shadowColor;
            g.DrawPath(ShadowPen, Path);
        }

        /// <summary>
        /// Draws the same path in the given colour, which paints over the outline that OnPaintTop
        /// drew.
        /// </summary>
        protected override void OnPaintClear(Graphics g, Color c)
        {
            ShadowPen.Color = c;
            g.DrawPath(ShadowPen, Path);
        }

        protected override void OnSizeChanged(SizeChangedArgs e)
        {
            this.InitRegion();
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (this.ShadowPen != null)
                    {
                        this.ShadowPen.Dispose();
                    }
                    if (this.Path != null)
                    {
                        this.Path.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }

        protected override void InitializeComponents()
        {
            this.InitShadowPen();
        }

        /// <summary>
        /// The hit region is rebuilt from the client rectangle, not the body rectangle. It is
        /// skipped while the control has zero or negative size, so the previous region stays in
        /// place.
        /// </summary>
        protected override void InitRegion()
        {
            if ((this.Height > 0) && (this.Width > 0))
            {
                if (this._region != null)
                {
                    this._region.Dispose();
                }
                this._region = new Region(this._clientRectangle);
            }
        }

        /// <summary>
        /// A body move shifts the control by the same delta so the outline keeps its offset inside
        /// it. When X and Y both change, both shifts are applied.
        /// </summary>
        protected virtual void OnBodyLocationChanged(LocationChangedArgs e)
        {
            if ((e.LocationChangedType & LocationChangedType.X) == LocationChangedType.X)
            {
                int dX = e.NewX - e.OldX;
                this.X += dX;
            }
            if ((e.LocationChangedType & LocationChangedType.Y) == LocationChangedType.Y)
            {
                int dY = e.NewY - e.OldY;
                this.Y += dY;
            }            
            // The outline path is rebuilt from the new body position.
            this.InitShadowPath();
        }

        /// <summary>
        /// When both height and width change, both are applied to the control size.
        /// </summary>
        protected virtual void OnBodySizeChanged(SizeChangedArgs e)
        {
            if ((e.SizeChangedType & SizeChangedType.Height) == SizeChangedType.Height)
            {
                int dH = e.NewHeight - e.OldHeight;
                this.Height += dH;                
            }
            if ((e.SizeChangedType & SizeChangedType.Width) == SizeChangedType.Width)
            {
                int dW = e.NewWidth - e.OldWidth;
                this.Width += dW;                
            }
            this.InitShadowPath();
        }

        /// <summary>
        /// Collects the X and Y changes into one combined flag and the height and width changes
        /// into another, then raises the location handler before the size handler. Example: a
        /// change from (0,0,100,50) to (10,0,120,50) raises X only, then Width only.
        /// </summary>
        protected virtual void SetBodyRectangle(Rectangle r)
        {
            if (!bodyRectangle.Equals(r))
            {
                Rectangle oldP = bodyRectangle;
                LocationChangedType? sFlags = null;
                SizeChangedType? cFlags = null;
                this.bodyRectangle = r;
                if (oldP.X != r.X)
                {
                    sFlags = LocationChangedType.X;
                }
                if (oldP.Y != r.Y)
                {
                    sFlags = (sFlags == null)
                        ? LocationChangedType.Y : (sFlags | LocationChangedType.Y);
                }
                if (sFlags != null)
                {
                    // The handler reads only the coordinates whose flag is set, so unchanged axes
                    // pass through without effect.
                    this.OnBodyLocationChanged(
                        new LocationChangedArgs
                        ((LocationChangedType)sFlags, oldP.X, r.X, oldP.Y, r.Y));
                }
                if (oldP.Height != r.Height)
                {
                    cFlags = SizeChangedType.Height;
                }
                if (oldP.Width != r.Width)
                {
                    cFlags = (cFlags == null)
                        ? SizeChangedType.Width : (cFlags | SizeChangedType.Width);
                }
                if (cFlags != null)
                {
                    this.OnBodySizeChanged(
                        new SizeChangedArgs((SizeChangedType)cFlags,
                        oldP.Height, r.Height, oldP.Width, r.Width));
                }
            }
        }

        /// <summary>
        /// Unlike SetBodyRectangle, this setter also moves the matching side of the shadow
        /// rectangle.
        /// </summary>
        protected virtual void SetBodyHeight(int height)
        {
            if (!this.bodyRectangle.Height.Equals(height))
            {
                int oldH = this.bodyRectangle.Height;
                this.bodyRectangle.Height = height;
                this._shadowRectangle.Height = height;
                // The zero width values are never read, because only the Height flag is set.
                this.OnBodySizeChanged(new SizeChangedArgs(SizeChangedType.Height, oldH, height, 0, 0));
            }
        }

        protected virtual void SetBodyWidth(int width)
        {
            if (!this.bodyRectangle.Width.Equals(width))
            {
                int oldW = this.bodyRectangle.Width;
                this.bodyRectangle.Width = width;
                this._shadowRectangle.Width = width;
                this.OnBodySizeChanged(new SizeChangedArgs(SizeChangedType.Width, 0, 0, oldW, width));
            }
        }        

        protected virtual void SetBodyX(int x)
        {
            if (!bodyRectangle.X.Equals(x))
            {
                int old = this.bodyRectangle.X;
                this.bodyRectangle.X = x;
                // The shadow rectangle stays offset from the body by _shadowRange on each axis.
                this._shadowRectangle.X = x + _shadowRange;
                this.OnBodyLocationChanged
                    (new LocationChangedArgs(LocationChangedType.X, old, x, 0, 0));
            }
        }

        protected virtual void SetBodyY(int y)
        {
            if (!bodyRectangle.Y.Equals(y))
            {
                int old = this.bodyRectangle.Y;
                this.bodyRectangle.Y = y;
                this._shadowRectangle.Y = y + _shadowRange;
                this.OnBodyLocationChanged
                    (new LocationChangedArgs(LocationChangedType.Y, 0, 0, old, y));
            }
        }

        void SetControlTarget(VirtualControlBase vcb)
        {
            if (this.controlTarget != vcb)
            {
                this.controlTarget = vcb;
            }
        }

        #region Rectangle

        Rectangle CreateBodyRectangle(int w, int h)
        {
            return new Rectangle(this.BodyLeft, this.BodyTop, w, h);
        }

        /// <summary>
        /// The right-hand arc boxes end one pixel inside BodyRight, which is exclusive. Example:
        /// body X 0 and width 100 with a 20 px box give X 78 and width 21, covering pixels 78 to
        /// 98.
        /// </summary>
        Rectangle CreateTRRectangle(int w, int h)
        {
            return new Rectangle(this.BodyRight - w - 2, this.BodyTop,
                w + 1, h);
        }

        /// <summary>
        /// The box also sits one pixel above BodyBottom, which is exclusive.
        /// </summary>
        Rectangle CreateBRRectangle(int w, int h)
        {
            return new Rectangle(this.BodyRight - w - 2, this.BodyBottom - h - 1,
                w + 1, h);
        }

        Rectangle CreateBLRectangle(int w, int h)
        {
            return new Rectangle(this.BodyLeft, this.BodyBottom - h - 1, w, h);
        }

        #endregion

        /// <summary>
        /// Reuses an existing pen and only resets its colour, dash style and alignment.
        /// </summary>
        void InitShadowPen()
        {
            if (this.ShadowPen == null)
            {
                this.ShadowPen =
                    new Pen(shadowColor, 2);
            }
            else
            {
                this.ShadowPen.Color = shadowColor;
            }
            this.ShadowPen.DashStyle = DashStyle.Dot;
            // Inset alignment draws the 2 px stroke inside the path rather than centred on it.
            this.ShadowPen.Alignment = PenAlignment.Inset;
        }
        
        /// <summary>
        /// The previous path is disposed before it is replaced, so each rebuild leaves only one
        /// live path.
        /// </summary>
        void InitShadowPath()
        {
            if (this.Path != null)
            {
                this.Path.Dispose();
            }
            this.Path = new GraphicsPath();
            this.Path.StartFigure();
            // The arcs run clockwise from the top-left corner through 180, 270, 0 and 90 degrees.
            // GraphicsPath joins them with straight edges, and CloseFigure adds the left side.
            this.Path.AddArc(this.CreateBodyRectangle(this.radius, this.radius), 180, 90);
            this.Path.AddArc(this.CreateTRRectangle(this.radius, this.radius), 270, 90);
            this.Path.AddArc(this.CreateBRRectangle(this.radius, this.radius), 0, 90);
            this.Path.AddArc(this.CreateBLRectangle(this.radius, this.radius), 90, 90);
            this.Path.CloseFigure();
        }

        #endregion
    }
}
