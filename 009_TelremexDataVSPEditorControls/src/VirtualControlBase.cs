using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    /// <summary>
    /// Provides properties related to the drawing of a ControlPainter.
    /// </summary>
    public abstract class VirtualControlBase : IDisposable
    {
        /// <summary>
        /// Drawing. 
        /// </summary>
        protected IControlPainter _controlPainter;

        /// <summary>
        /// Disposed.
        /// </summary>
        protected bool _disposed = false;

        /// <summary>
        /// Client.
        /// </summary>
        protected Rectangle _clientRectangle;
        
        /// <summary>
        /// Shadow rectangle.
        /// </summary>
        protected Rectangle _shadowRectangle;

        /// <summary>
        /// Region.
        /// </summary>
        protected Region _region;

        /// <summary>
        /// Shadow range.
        /// </summary>
        protected int _shadowRange = 5;

        /// <summary>
        /// Enabled or disabled.
        /// </summary>
        protected bool _enabled = true;

        /// <summary>
        /// Visibilty.
        /// </summary>
        protected bool _visible = true;

        /// <summary>
        /// Parent.
        /// </summary>
        protected VirtualControlBase _parent;

        /// <summary>
        /// A public field, not a property, so changes to it raise no notification.
        /// </summary>
        public bool UseShadowing = false;

        /// <summary>
        /// Initialize.
        /// </summary>
        protected abstract void InitRegion();

        #region Getter, Setter

        /// <summary>
        /// Properties related the drawing.
        /// </summary>
        public IControlPainter ControlPainter
        {
            get
            {
                return _controlPainter;
            }
            set
            {
                SetControlPainter(value);
            }
        }
        
        /// <summary>
        /// Disposition.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return _disposed;
            }
        }
        
        /// <summary>
        /// Enabled or disabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
        }
        
        /// <summary>
        /// Visibility.
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                // Goes through the virtual GetVisible, so Hide, Show and IsVisible all follow any
                // override.
                return GetVisible();
            }
            set
            {
                SetVisible(value);
            }
        }
        
        /// <summary>
        /// Region.
        /// </summary>
        public virtual Region Region
        {
            get
            {
                return GetRegion();
            }
            // Only this class and derived ones can replace the region, typically from InitRegion.
            protected set
            {
                SetRegion(value);
            }
        }

        /// <summary>
        /// Client rectangle.
        /// </summary>
        public virtual Rectangle ClientRectangle
        {
            get
            {
                return GetClientRectangle();
            }
            set
            {
                SetClientRectangle(value);
            }
        }
        
        /// <summary>
        /// Shadow rectangle.
        /// </summary>
        public virtual Rectangle ShadowRectangle
        {
            get
            {
                return GetShadowRectangle();
            }
        }

        /// <summary>
        /// Parent.
        /// </summary>
        public virtual VirtualControlBase Parent
        {
            get
            {
                return GetParent();
            }
            set
            {
                SetParent(value);
            }
        }
        
        /// <summary>
        /// X thereof coordinate.
        /// </summary>
        public int X
        {
            get
            {
                // Reads the field directly instead of the virtual GetClientRectangle, so an
                // override of that method does not change X, Y, Width, Height or the edge
                // properties.
                return _clientRectangle.X;
            }
            set
            {
                SetX(value);
            }
        }
        
        /// <summary>
        /// Y thereof coordinate.
        /// </summary>
        public int Y
        {
            get
            {
                return _clientRectangle.Y;
            }
            set
            {
                SetY(value);
            }
        }
        
        /// <summary>
        /// Height.
        /// </summary>
        public int Height
        {
            get
            {
                return _clientRectangle.Height;
            }
            set
            {
                SetHeight(value);
            }
        }
        
        /// <summary>
        /// Width.
        /// </summary>
        public int Width
        {
            get
            {
                return _clientRectangle.Width;
            }
            set
            {
                SetWidth(value);
            }
        }
        
        /// <summary>
        /// Coordinate of the left end of the apparatus a realization of this.
        /// </summary>
        public int Left
        {
            get
            {
                return _clientRectangle.Left;
            }
        }

        /// <summary>
        /// Coordinate of the right end of the apparatus a realization of this.
        /// </summary>
        public int Right
        {
            get
            {
                return _clientRectangle.Right;
            }
        }
        
        /// <summary>
        /// Coordinate of the upper end of the apparatus a realization of this.
        /// </summary>
        public int Top
        {
            get
            {
                return _clientRectangle.Top;
            }
        }

        /// <summary>
        /// Coordinate of the lower end of the apparatus a realization of this.
        /// </summary>
        public int Bottom
        {
            get
            {
                return _clientRectangle.Bottom;
            }
        }

        #endregion

        
        
        #region Constructor

        /// <summary>
        /// Constructor. Initialize the component.
        /// </summary>
        public VirtualControlBase() : this(null)
        {
        }

        /// <summary>
        /// Parent is assigned before InitializeComponents, so InitRegion can already use the
        /// painter copied from the parent. InitRegion is called from this constructor, so an
        /// override runs before the derived constructor body and can rely only on field
        /// initializers.
        /// </summary>
        public VirtualControlBase(VirtualControlBase parent)
        {
            this.Parent = parent;
            this.InitializeComponents();
        }

        #endregion



        #region Events

        /// <summary>
        /// When the location is changed.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnLocationChanged(LocationChangedArgs e)
        {
        }

        /// <summary>
        /// MouseDown event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnMouseDown(MouseEventArgs e)
        {
        }
        
        /// <summary>
        /// MouseUp event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnMouseUp(MouseEventArgs e)
        {
        }
        
        /// <summary>
        /// MouseMove event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// MouseHover event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnMouseHover(EventArgs e)
        {
        }
        
        /// <summary>
        /// MouseLeave event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnMouseLeave(EventArgs e)
        {
        }
        
        /// <summary>
        /// Paint on the front.
        /// </summary>
        protected virtual void OnPaintTop(Graphics g)
        {
        }

        /// <summary>
        /// Paint.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void OnPaint(Graphics g)
        {
        }

        /// <summary>
        /// Paint from the bottom.
        /// </summary>
        /// <param name="g">Graphics.</param>
        protected virtual void OnPaintBackground(Graphics g)
        {
        }

        /// <summary>
        /// Clear with Background Color.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="c">BackgroundColor.</param>
        protected virtual void OnPaintClear(Graphics g, Color c)
        {
        }

        /// <summary>
        /// Clear the shadow with BackgroundColor.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="backColor">BackgroundColor.</param>
        protected virtual void OnPaintClearShadow(Graphics g, Color backColor)
        {
        }

        /// <summary>
        /// When size is changed.
        /// </summary>
        /// <param name="e">Parameter.</param>
        protected virtual void OnSizeChanged(SizeChangedArgs e)
        {
        }

        #endregion
        


        #region Subroutine

        /// <summary>
        /// Gets the client rectangle.
        /// </summary>
        /// <returns>The client rectangle.</returns>
        protected virtual Rectangle GetClientRectangle()
        {
            return _clientRectangle;
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <returns>Parent.</returns>
        protected virtual VirtualControlBase GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <returns>Region.</returns>
        protected virtual Region GetRegion()
        {
            return _region;
        }

        /// <summary>
        /// Gets the shadow rectangle.
        /// </summary>
        /// <returns>Shadow rectangle.</returns>
        protected virtual Rectangle GetShadowRectangle()
        {
            return _shadowRectangle;
        }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <returns>Visibility.</returns>
        protected virtual bool GetVisible()
        {
            return _visible;
        }

        /// <summary>
        /// Sets the client rectangle.
        /// </summary>
        /// <param name="r">Client rectangle.</param>
        protected virtual void SetClientRectangle(Rectangle r)
        {
            Rectangle rect;
            LocationChangedType? X_Y;
            SizeChangedType? H_W;

            // Replaces position and size in one step. Both notifications come from a single
            // comparison with the old rectangle, and nothing fires when the rectangle is
            // unchanged.
            if (!_clientRectangle.Equals(r))
            {
                rect = _clientRectangle;
                X_Y = null;
                H_W = null;
                _clientRectangle = r;
                _shadowRectangle = new Rectangle(r.X + this._shadowRange, r.Y + this._shadowRange, r.Width, r.Height);

                // Flags for the axes that moved are combined. For example, X going from 10 to 20
                // and Y from 5 to 8 gives X | Y, and the args carry 10, 20, 5, 8.
                if (rect.X != r.X) X_Y = LocationChangedType.X;
                if (rect.Y != r.Y) X_Y = X_Y == null ? LocationChangedType.Y : X_Y | LocationChangedType.Y;

                // Location is reported before size, and the field already holds the new rectangle
                // when either handler runs.
                if (X_Y != null)
                {
                    OnLocationChanged(new LocationChangedArgs((LocationChangedType)X_Y, rect.X, r.X, rect.Y, r.Y));
                }

                // Height and Width are combined the same way, and the args carry old and new
                // values for both dimensions.
                if (rect.Height != r.Height) H_W = SizeChangedType.Height;
                if (rect.Width != r.Width) H_W = H_W == null ? SizeChangedType.Width : H_W | SizeChangedType.Width;

                if (H_W != null)
                {
                    OnSizeChanged(new SizeChangedArgs((SizeChangedType)H_W, rect.Height, r.Height, rect.Width, r.Width));
                }
            }
        }

        /// <summary>
        /// Set the ControlPainter.
        /// </summary>
        /// <param name="p">Drawing La.</param>
        protected virtual void SetControlPainter(IControlPainter p)
        {
            // Assigning the same instance again is a no-op. No notification or repaint follows
            // either way.
            if (!ReferenceEquals(_controlPainter, p))
            {
                _controlPainter = p;
            }
        }

        /// <summary>
        /// Sets the height.
        /// </summary>
        /// <param name="height">Height.</param>
        protected virtual void SetHeight(int height)
        {
            int tmp;

            if (!_clientRectangle.Height.Equals(height))
            {
                tmp = _clientRectangle.Height;
                _clientRectangle.Height = height;
                _shadowRectangle.Height = height;

                // The width pair is passed as 0, 0, so a handler must read only the values that
                // match the Height flag.
                OnSizeChanged(new SizeChangedArgs(SizeChangedType.Height, tmp, height, 0, 0));
            }
        }

        /// <summary>
        /// Sets the parent.
        /// </summary>
        /// <param name="parent">Parent.</param>
        protected virtual void SetParent(VirtualControlBase parent)
        {
            _parent = parent;

            // The painter is copied once, at assignment time, so a later change to the parent's
            // painter does not reach this element. A null parent keeps whatever painter is already
            // set.
            if (_parent != null) _controlPainter = _parent.ControlPainter;
        }

        /// <summary>
        /// Sets the region. 
        /// </summary>
        /// <param name="r">Region.</param>
        protected virtual void SetRegion(Region r)
        {
            // The region is stored by reference, and Dispose later disposes whatever instance is
            // held here.
            _region = r;
        }

        /// <summary>
        /// Sets the visibility.
        /// </summary>
        /// <param name="value">Visibility.</param>
        protected virtual void SetVisible(bool value)
        {
            // Only the flag changes here. Nothing is repainted, so callers must call Invalidate
            // for the change to show.
            _visible = value;
        }

        /// <summary>
        /// Sets the width. 
        /// </summary>
        /// <param name="width">Width.</param>
        protected virtual void SetWidth(int width)
        {
            int tmp;

            if (!_clientRectangle.Width.Equals(width))
            {
                tmp = _clientRectangle.Width;
                _clientRectangle.Width = width;
                _shadowRectangle.Width = width;

                // The height pair is passed as 0, 0, so a handler must read only the values that
                // match the Width flag.
                OnSizeChanged(new SizeChangedArgs(SizeChangedType.Width, 0, 0, tmp, width));
            }
        }

        /// <summary>
        /// Sets the X thereof coordinate.
        /// </summary>
        /// <param name="x">X thereof coordinate.</param>
        protected virtual void SetX(int x)
        {
            if (!_clientRectangle.X.Equals(x))
            {
                var tmp = _clientRectangle.X;
                _clientRectangle.X = x;
                // The shadow is offset from the element by _shadowRange. With X = 10 and the
                // default range of 5, the shadow starts at 15.
                _shadowRectangle.X = x + this._shadowRange;

                // The Y pair is passed as 0, 0, so a handler must read only the X values.
                OnLocationChanged(new LocationChangedArgs(LocationChangedType.X, tmp, x, 0, 0));
            }
        }

        /// <summary>
        /// Sets the Y thereof coordinate.
        /// </summary>
        /// <param name="y">Y thereof coordinate.</param>
        protected virtual void SetY(int y)
        {
            if (!_clientRectangle.Y.Equals(y))
            {
                var tmp = _clientRectangle.Y;
                _clientRectangle.Y = y;
                // The shadow is offset by _shadowRange here as well. With Y = 40 and a range of 5,
                // the shadow starts at 45.
                _shadowRectangle.Y = y + this._shadowRange;

                // The X pair is passed as 0, 0, so a handler must read only the Y values.
                OnLocationChanged(new LocationChangedArgs(LocationChangedType.Y, 0, 0, tmp, y));
            }
        }

        #endregion

        

        #region Method

        /// <summary>
        /// Redraws.
        /// </summary>
        public virtual void Invalidate()
        {
            // Without a painter this does nothing, and the element is not redrawn until a painter
            // is set and Invalidate is called again.
            if (ControlPainter != null) ControlPainter.Repaint(this);
        }

        /// <summary>
        /// Hides.
        /// </summary>
        public void Hide()
        {
            // Goes through the virtual Visible setter so that overrides of SetVisible apply.
            Visible = false;
        }

        /// <summary>
        /// Shows.
        /// </summary>
        public void Show()
        {
            Visible = true;
        }

        /// <summary>
        /// MouseDown event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        public virtual void MouseDown(MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// MouseUp event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        public virtual void MouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        /// <summary>
        /// MouseMove event.
        /// </summary>
        /// <param name="e">Parameter.</param>
        public virtual void MouseMove(MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        /// <summary>
        /// MouseHover event.
        /// </summary>
        public virtual void MouseHover(EventArgs e)
        {
            OnMouseHover(e);
        }

        /// <summary>
        /// MouseLeave event.
        /// </summary>
        public virtual void MouseLeave(EventArgs e)
        {
            OnMouseLeave(e);
        }

        /// <summary>
        /// Paint on the front.
        /// </summary>
        /// <param name="g">Graphics.</param>
        public virtual void PaintTop(Graphics g)
        {
            OnPaintTop(g);
        }

        /// <summary>
        /// Paint.
        /// </summary>
        /// <param name="g">Graphics.</param>
        public virtual void Paint(Graphics g)
        {
            OnPaint(g);
        }

        /// <summary>
        /// Paint from the bottom.
        /// </summary>
        /// <param name="g">Graphics.</param>
        public virtual void PaintBackground(Graphics g)
        {
            OnPaintBackground(g);
        }
        
        /// <summary>
        /// Clear with BackgroundColor.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="c">BackgroundColor.</param>
        public virtual void PaintClear(Graphics g, Color c)
        {
            OnPaintClear(g, c);
        }

        /// <summary>
        /// Clear Shadow with BackgroundColor.
        /// </summary>
        /// <param name="g">Graphics.</param>
        /// <param name="backColor">BackgroundColor.</param>
        public virtual void PaintClearShadow(Graphics g, Color backColor)
        {
            OnPaintClearShadow(g, backColor);
        }

        /// <summary>
        /// Checks whether is in the region.
        /// </summary>
        /// <param name="x">X thereof coordinate.</param>
        /// <param name="y">Y thereof coordinate.</param>
        public bool IsVisible(int x, int y)
        {
            if (!Visible) return false;
            // A hidden element is never hit. Without a region, the test falls back to the client
            // rectangle, whose right and bottom edges are exclusive.
            if (this._region == null) return _clientRectangle.Contains(x, y);
            // Only the region decides here, not the client rectangle. Points are tested in the
            // region's own coordinates, with no offset by X or Y.
            return this._region.IsVisible((float)x, (float)y);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">True.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls are harmless because the region is disposed at most once. It is
            // released only when disposing is true.
            if (!_disposed)
            {
                if (disposing)
                {
                    if(_region != null) _region.Dispose();
                }
            }
            // The object is marked disposed even on a call with disposing set to false.
            _disposed = true;
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        protected virtual void InitializeComponents()
        {
            // This is the only place InitRegion is called, and it runs once, during construction.
            InitRegion();
        }
        
        /// <summary>
        /// Dispose all related items.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing finalization after the managed cleanup keeps the finalizer queue from
            // calling Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
