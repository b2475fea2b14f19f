using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;

namespace Telremex.Data.VSPEditor.Controls
{
    public partial class EntityDescriptor : VirtualControlBase, ISelectedControl, IRelationControl
    {
        #region 实现ISelectedControl接口
        /// <summary>
        /// Releases one left connector. The count never goes below zero, and the region is rebuilt
        /// only when the last left connector is gone.
        /// </summary>
        public void RemoveLeftConnector()
        {
            // A call with no left connectors left does nothing, so extra calls cannot make the
            // count negative.
            if (_descriptorLeftConnectorCount > 0)
            {
                _descriptorLeftConnectorCount--;
                if (_descriptorLeftConnectorCount <= 0)
                {
                    InitRegion();
                }
            }
        }

        /// <summary>
        /// Mirrors RemoveLeftConnector for the right side. The region is rebuilt only when the
        /// count first reaches zero.
        /// </summary>
        public void RemoveRightConnector()
        {
            if (_descriptorRightConnectorCount > 0)
            {
                _descriptorRightConnectorCount--;
                if (_descriptorRightConnectorCount <= 0)
                {
                    InitRegion();
                }
            }
        }
        #endregion

        #region 重写坐标、大小和绘制函数，因为功能不同
        /// <summary>
        /// Rebuilds every part for the new position. Connector rectangles are moved before
        /// UpdateRelations, so relation lines follow the moved connectors.
        /// </summary>
        protected override void OnLocationChanged(LocationChangedArgs e)
        {
            InitHeader();
            InitAccordionGroup();
            InitRegion();
            InitFooter();
            InitClock();
            UpdateLeftConnectorRectangle();
            UpdateRightConnectorRectangle();
            UpdateVerticalLayout();
            UpdateSelectedMarkers();
            UpdateRelations();
            // The event is raised last, so subscribers see the shape already laid out at its new
            // location.
            if (LocationChanged != null)
            {
                LocationChanged(this, e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Header, item list and footer get the press before the ReadOnly check, so they still
            // react when the shape is read only.
            _header.MouseDown(e);
            _accordionGroup.MouseDown(e);
            _footer.MouseDown(e);
            if (ReadOnly)
            {
                return;
            }
            if (IsSelected)
            {
                // Holds the negative distance from the pointer to the top-left corner. With _left
                // 100 and e.X 130, X is -30.
                _mouseDownOffset = new Point(-(e.X - _left), -(e.Y - _top));
                _mouseDownLocation = new Point(_left, _top);
            }
            if (e.Button == MouseButtons.Left)
            {
                if (IsInLeftWideningArea(e.X, e.Y))
                {
                    // A new marker is made only when none is active, so a second press cannot
                    // replace a drag already in progress.
                    if (EntityDiagram.WideningMarker == null)
                    {
                        EntityDiagram.WideningMarker = new WideningMarker(this, _clientRectangle, _wideningRectangle);
                        EntityDiagram.WideningMarker.MinWidth = _wideningMinWidth;
                        // WideningActivatedStatus 0 marks a drag of the left edge; the right
                        // branch below sets 1.
                        EntityDiagram.WideningMarker.WideningActivatedStatus = 0;
                        EntityDiagram.WideningMarker.MouseDown(e);
                    }
                }
                else if (IsInRightWideningArea(e.X, e.Y) && EntityDiagram.WideningMarker == null)
                {
                    EntityDiagram.WideningMarker = new WideningMarker(this, _clientRectangle, _wideningRectangle);
                    EntityDiagram.WideningMarker.MinWidth = _wideningMinWidth;
                    EntityDiagram.WideningMarker.WideningActivatedStatus = 1;
                    EntityDiagram.WideningMarker.MouseDown(e);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (EntityDiagram != null)
                {
                    // On a right click the diagram shows this shape's own context menu.
                    EntityDiagram.ContextMenuStrip = ContextMenuStrip;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _header.MouseUp(e);
            _accordionGroup.MouseUp(e);
            _footer.MouseUp(e);
            // The widening marker is cleared only when the left button is released inside a
            // widening area.
            if (e.Button == MouseButtons.Left && IsInWideningArea(e.X, e.Y))
            {
                EntityDiagram.WideningMarker = null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (ReadOnly)//对象为只读时，不执行任何操作
            {
                Cursor = Cursors.Default;
                return;
            }
            int x = e.X;
            int y = e.Y;
            // Checks run in order of precedence: header, then item list, then widening edges. The
            // first match sets the cursor and stops.
            if (HandleHeaderMouseMove(x, y))
            {
                Cursor = Cursors.Default;
                return;
            }
            if (HandleAccordionGroupMouseMove(x, y))
            {
                Cursor = Cursors.SizeAll;
                return;
            }
            // The resize cursor is shown only on a selected shape, matching the edges that can be
            // dragged.
            if (IsSelected && IsInWideningArea(x, y))
            {
                Cursor = Cursors.SizeWE;
                return;
            }
            Cursor = Cursors.Default;
        }

        protected override void OnMouseHover(EventArgs e)
        {
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // While a move or widen marker is active the cursor is left as it is, so it stays put
            // when the pointer leaves the shape mid-drag.
            if (EntityDiagram == null || (EntityDiagram.MovingMarker == null
                && EntityDiagram.WideningMarker == null))
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Top layer: connectors, item-list overlays and selection marks are drawn over everything
        /// painted in OnPaint.
        /// </summary>
        protected override void OnPaintTop(Graphics g)
        {
            if (Visible == false)
            {
                return;
            }
            DrawConnector(g);
            _accordionGroup.PaintTop(g);
            if (IsSelected)
            {
                DrawSelectedMarker(g);
            }
        }

        protected override void OnPaint(Graphics g)
        {
            if (Visible == false)
            {
                return;
            }
            // Relations are drawn first so the header, item list, footer and border are painted
            // over their lines.
            foreach (RelationBase relation in _relations)
            {
                relation.Paint(g);
            }
            _header.Paint(g);
            _accordionGroup.Paint(g);
            _footer.Paint(g);
            DrawBorder(g);
        }

        protected override void OnPaintBackground(Graphics g)
        {
            if (Visible == false)
            {
                return;
            }
            // The shadow is drawn before the part backgrounds so it stays underneath them.
            DrawShadow(g);
            _header.PaintBackground(g);
            _accordionGroup.PaintBackground(g);
            _footer.PaintBackground(g);
        }

        protected override void OnPaintClear(Graphics g, Color c)
        {
            // One brush is kept and only its color is changed, so clearing does not create a new
            // brush on every paint.
            if (_areaSolidBrush == null)
            {
                _areaSolidBrush = new SolidBrush(c);
            }
            else if (_areaSolidBrush.Color != c)
            {
                _areaSolidBrush.Color = c;
            }
            // Only the shape's region is cleared, then each relation clears its own area.
            g.FillRegion(_areaSolidBrush, _region);
            foreach (RelationBase relation in _relations)
            {
                relation.PaintClear(g, c);
            }
        }

        protected override void OnPaintClearShadow(Graphics g, Color backColor)
        {
        }

        protected override void OnSizeChanged(SizeChangedArgs e)
        {
            InitHeader();
            InitAccordionGroup();
            InitRegion();
            InitFooter();
            InitClock();
            UpdateSelectedMarkers();
            // When the width changes, the horizontal layout and both connector points are
            // recomputed. The vertical layout is updated only when just the height changed.
            if (e.WidthChanged)
            {
                UpdateHorizontalLayout();
                UpdateLeftConnectorPoint();
                UpdateRightConnectorPoint();
            }
            else if (e.HeightChanged)
            {
                UpdateVerticalLayout();
            }
        }

        protected override void SetControlPainter(IControlPainter p)
        {
            // The base call runs first so _controlPainter holds the new painter before it is
            // handed to the header, item list and footer.
            base.SetControlPainter(p);
            _header.ControlPainter = _controlPainter;
            _accordionGroup.ControlPainter = _controlPainter;
            _footer.ControlPainter = _controlPainter;
        }

        protected override void SetWidth(int width)
        {
            // Widths below MinWidth_c are raised to MinWidth_c. Drags and direct assignment are
            // limited alike.
            if (width < MinWidth_c)
            {
                width = MinWidth_c;
            }
            base.SetWidth(width);
        }
        #endregion

        #region Dispose和初始化控件
        protected override void Dispose(bool disposing)
        {
            // The _disposed check keeps a repeated Dispose from disposing resources or calling the
            // base twice.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_primaryResource != null)
                    {
                        _primaryResource.Dispose();
                    }
                    if (_secondaryResource != null)
                    {
                        _secondaryResource.Dispose();
                    }
                    if (_drawingResource1 != null)
                    {
                        _drawingResource1.Dispose();
                    }
                    if (_drawingResource2 != null)
                    {
                        _drawingResource2.Dispose();
                    }
                    if (_drawingResource3 != null)
                    {
                        _drawingResource3.Dispose();
                    }
                    if (_drawingResource4 != null)
                    {
                        _drawingResource4.Dispose();
                    }
                    if (_areaSolidBrush != null)
                    {
                        _areaSolidBrush.Dispose();
                    }
                    if (_shadowSolidBrush != null)
                    {
                        _shadowSolidBrush.Dispose();
                    }
                    if (_drawingResource5 != null)
                    {
                        _drawingResource5.Dispose();
                    }
                    if (_drawingResource6 != null)
                    {
                        _drawingResource6.Dispose();
                    }
                    if (_regionPath != null)
                    {
                        _regionPath.Dispose();
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the parts and resources. _relations is created before UpdateRelations and before
        /// the connector points and markers are set up, and the base call runs last.
        /// </summary>
        protected override void InitializeComponents()
        {
            _header = new Header(this);
            _accordionGroup = new EntityAccordionGroup(this, ControlPainter);
            _footer = new Footer(this);
            // The starting client area is MinWidth_c wide and 60 high.
            _clientRectangle = new Rectangle(0, 0, MinWidth_c, 60);
            _wideningRectangle = Rectangle.Empty;
            _leftConnectorRectangle = new Rectangle(0, 0, 9, 27);
            _rightConnectorRectangle = new Rectangle(0, 0, 9, 27);
            _leftConnectorPoint = Point.Empty;
            _rightConnectorPoint = Point.Empty;
            _layoutRectangle1 = Rectangle.Empty;
            _layoutRectangle2 = Rectangle.Empty;
            _layoutRectangle3 = Rectangle.Empty;
            _layoutRectangle4 = Rectangle.Empty;
            _layoutRectangle5 = Rectangle.Empty;
            _layoutRectangle6 = Rectangle.Empty;
            _accordionGroup.SizeChanged += AccordionGroup_SizeChanged;
            _shadowSolidBrush = new SolidBrush(_shadowColor);
            _areaSolidBrush = new SolidBrush(Color.Black);
            _primaryResource = DescriptorResources.PrimaryResource;
            _secondaryResource = DescriptorResources.SecondaryResource;
            UseShadowing = true;
            _relations = new List<RelationBase>();
            InitMenuItems();
            InitContextMenu();
            UpdateRelations();
            InitConnectorPoints();
            InitMarkers();
            base.InitializeComponents();
        }

        protected override void InitRegion()
        {
            // The region is built only when _initLevel is above zero. Otherwise the old region is
            // kept.
            if (_initLevel > 0)
            {
                // The old path and region are disposed before they are replaced, so rebuilding on
                // every move or resize does not leave graphics objects undisposed.
                if (_regionPath != null)
                {
                    _regionPath.Dispose();
                }
                if (_region != null)
                {
                    _region.Dispose();
                }
                _regionPath = new GraphicsPath();
                _regionPath.StartFigure();
                _regionPath.AddRectangle(_clientRectangle);
                _regionPath.CloseFigure();
                _region = new Region(_regionPath);
            }
        }
        #endregion
    }
}
