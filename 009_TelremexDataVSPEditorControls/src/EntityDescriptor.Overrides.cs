/*
 * Supplies the EntityDescriptor overrides that tie the header, accordion group and footer into one
 * diagram shape. Location and size changes rebuild those parts, the clip region, connectors,
 * markers and layout from _clientRectangle. Mouse input goes to the parts first, and left presses
 * on a widening edge start a drag through the diagram-wide WideningMarker. Painting is split into
 * background, main and top passes, and OnPaintClear erases the _region that InitRegion builds.
 * InitializeComponents creates the parts and brushes that these methods use, and Dispose releases
 * the drawing objects.
 */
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
        /// Counts down the attached left connectors, but only while the count is positive, so it
        /// never goes below zero. With a count of 2 the region is left alone. A count going from 1
        /// to 0 rebuilds the region through InitRegion.
        /// </summary>
        public void RemoveLeftConnector()
        {
            if (leftPlugInConnectors > 0)
            {
                leftPlugInConnectors--;
                if (leftPlugInConnectors <= 0)
                {
                    InitRegion();
                }
            }
        }

        /// <summary>
        /// Works like RemoveLeftConnector, but on the right-side connector count.
        /// </summary>
        public void RemoveRightConnector()
        {
            if (rightPlugInConnectors > 0)
            {
                rightPlugInConnectors--;
                if (rightPlugInConnectors <= 0)
                {
                    InitRegion();
                }
            }
        }
        #endregion

        #region 重写坐标、大小和绘制函数，因为功能不同
        /// <summary>
        /// Rebuilds every part and geometry before updating markers and relations. LocationChanged
        /// is raised last, so subscribers see the moved geometry. The event fires only when a
        /// handler is attached.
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
            if (LocationChanged != null)
            {
                LocationChanged(this, e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The parts get the press before the ReadOnly check, so the header, accordion group
            // and footer still respond on a read-only entity.
            header.MouseDown(e);
            accordionGroup.MouseDown(e);
            footer.MouseDown(e);
            if (ReadOnly)
            {
                return;
            }
            if (Selected)
            {
                // Holds the negative distance from the pointer to the top-left corner. With Left
                // 100 and e.X 130, X is -30.
                _mouseDownOffset = new Point(-(e.X - Left), -(e.Y - Top));
                _mouseDownLocation = new Point(Left, Top);
            }
            if (e.Button == MouseButtons.Left)
            {
                // A widening marker is created only when the diagram has none, so a second press
                // cannot replace an active one. A press in the left area sets
                // WideningActivatedStatus to 0, and the right branch below sets it to 1.
                if (IsInLeftWideningArea(e.X, e.Y))
                {
                    if (EntityDiagram.WideningMarker == null)
                    {
                        EntityDiagram.WideningMarker = new WideningMarker(this, _clientRectangle, _wideningRectangle);
                        EntityDiagram.WideningMarker.MinWidth = minWidth;
                        EntityDiagram.WideningMarker.WideningActivatedStatus = 0;
                        EntityDiagram.WideningMarker.MouseDown(e);
                    }
                }
                else if (IsInRightWideningArea(e.X, e.Y) && EntityDiagram.WideningMarker == null)
                {
                    EntityDiagram.WideningMarker = new WideningMarker(this, _clientRectangle, _wideningRectangle);
                    EntityDiagram.WideningMarker.MinWidth = minWidth;
                    EntityDiagram.WideningMarker.WideningActivatedStatus = 1;
                    EntityDiagram.WideningMarker.MouseDown(e);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (EntityDiagram != null)
                {
                    // A right press assigns this entity's context menu to the diagram. It does
                    // this only when the entity belongs to a diagram.
                    EntityDiagram.ContextMenuStrip = ContextMenuStrip;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            header.MouseUp(e);
            accordionGroup.MouseUp(e);
            footer.MouseUp(e);
            // Only a left release inside a widening area clears the diagram's marker. Releasing
            // elsewhere leaves it set, and then no new widening can start until it is cleared.
            if (e.Button == MouseButtons.Left && IsInWideningArea(e.X, e.Y))
            {
                EntityDiagram.WideningMarker = null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The checks run in priority order and the first match sets the cursor. A header hit
            // gives the default cursor, an accordion hit gives SizeAll, and a widening edge of a
            // selected entity gives SizeWE.
            if (ReadOnly)//对象为只读时，不执行任何操作
            {
                Cursor = Cursors.Default;
                return;
            }
            int x = e.X;
            int y = e.Y;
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
            if (Selected && IsInWideningArea(x, y))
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
            // The cursor is reset only when there is no diagram, or when no move or widening
            // marker is active. A cursor set during a drag therefore stays when the pointer
            // leaves.
            if (EntityDiagram == null || (EntityDiagram.MovingMarker == null
                && EntityDiagram.WideningMarker == null))
            {
                Cursor = Cursors.Default;
            }
        }

        protected override void OnPaintTop(Graphics g)
        {
            if (Visible == false)
            {
                return;
            }
            // The top pass draws connectors, the accordion's top layer, and the selection marker
            // when the entity is selected.
            DrawConnector(g);
            accordionGroup.PaintTop(g);
            if (Selected)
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
            // Associated relations are painted first, so the header, accordion, footer and border
            // drawn after them cover any overlap.
            foreach (RelationBase relation in relationListAssociated)
            {
                relation.Paint(g);
            }
            header.Paint(g);
            accordionGroup.Paint(g);
            footer.Paint(g);
            DrawBorder(g);
        }

        protected override void OnPaintBackground(Graphics g)
        {
            if (Visible == false)
            {
                return;
            }
            // The shadow is drawn before the part backgrounds, so the backgrounds sit over it.
            DrawShadow(g);
            header.PaintBackground(g);
            accordionGroup.PaintBackground(g);
            footer.PaintBackground(g);
        }

        protected override void OnPaintClear(Graphics g, Color c)
        {
            // One brush is reused across clears. It is created on first use and recolored only
            // when the requested color differs.
            if (regionBrush == null)
            {
                regionBrush = new SolidBrush(c);
            }
            else if (regionBrush.Color != c)
            {
                regionBrush.Color = c;
            }
            // Fills the rectangular _region built by InitRegion. Each associated relation then
            // erases itself with the same color.
            g.FillRegion(regionBrush, _region);
            foreach (RelationBase relation in relationListAssociated)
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
            // Unlike OnLocationChanged, this does not update the connector rectangles or the
            // relations.
            UpdateSelectedMarkers();
            // When the width changes, the horizontal layout and both connector points are
            // recomputed. The vertical layout is updated whenever the height changed.
            if (e.WidthChanged)
            {
                UpdateHorizontalLayout();
                UpdateLeftConnectorPoint();
                UpdateRightConnectorPoint();
            }
            if (e.HeightChanged)
            {
                UpdateVerticalLayout();
            }
        }

        protected override void SetControlPainter(IControlPainter p)
        {
            // The header, accordion group and footer are given _controlPainter after the base call
            // has run.
            base.SetControlPainter(p);
            header.ControlPainter = _controlPainter;
            accordionGroup.ControlPainter = _controlPainter;
            footer.ControlPainter = _controlPainter;
        }

        protected override void SetWidth(int width)
        {
            // Widths below minWidth are raised to minWidth. Drags and direct assignment are
            // limited alike.
            if (width < minWidth)
            {
                width = minWidth;
            }
            base.SetWidth(width);
        }
        #endregion

        #region Dispose和初始化控件
        protected override void Dispose(bool disposing)
        {
            // _disposed guards the whole body. Brushes, pens, images and the region path are
            // released only when disposing is true, and base.Dispose runs in both cases.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (collapseImage != null)
                    {
                        collapseImage.Dispose();
                    }
                    if (expandImage != null)
                    {
                        expandImage.Dispose();
                    }
                    if (borderPen != null)
                    {
                        borderPen.Dispose();
                    }
                    if (linePen != null)
                    {
                        linePen.Dispose();
                    }
                    if (dividerPen != null)
                    {
                        dividerPen.Dispose();
                    }
                    if (headerBrush != null)
                    {
                        headerBrush.Dispose();
                    }
                    if (regionBrush != null)
                    {
                        regionBrush.Dispose();
                    }
                    if (_shadowSolidBrush != null)
                    {
                        _shadowSolidBrush.Dispose();
                    }
                    if (bodyBrush != null)
                    {
                        bodyBrush.Dispose();
                    }
                    if (innerBrush != null)
                    {
                        innerBrush.Dispose();
                    }
                    if (normalRegionPath != null)
                    {
                        normalRegionPath.Dispose();
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the parts and resources. relationListAssociated is created before UpdateRelations and before
        /// the connector points and markers are set up, and the base call runs last.
        /// </summary>
        protected override void InitializeComponents()
        {
            // The accordion group gets the ControlPainter value present at this point.
            // SetControlPainter later passes a new painter to all three parts.
            header = new Header(this);
            accordionGroup = new EntityAccordionGroup(this, ControlPainter);
            footer = new Footer(this);
            // The starting client area is minWidth wide and 60 high.
            _clientRectangle = new Rectangle(0, 0, minWidth, 60);
            _wideningRectangle = Rectangle.Empty;
            // Both connector rectangles start at the origin with a size of 9 by 27. The connector
            // update methods then move them next to the entity.
            leftConnectorRectangle = new Rectangle(0, 0, 9, 27);
            rightConnectorRectangle = new Rectangle(0, 0, 9, 27);
            leftConnectorPoint = Point.Empty;
            rightConnectorPoint = Point.Empty;
            leftBorderRectangle = Rectangle.Empty;
            rightBorderRectangle = Rectangle.Empty;
            topBorderRectangle = Rectangle.Empty;
            bottomBorderRectangle = Rectangle.Empty;
            resizeGripRectangle = Rectangle.Empty;
            shadowRectangle = Rectangle.Empty;
            // Size changes of the accordion group are routed to largeControl_SizeChanged.
            accordionGroup.SizeChanged += largeControl_SizeChanged;
            _shadowSolidBrush = new SolidBrush(_shadowColor);
            regionBrush = new SolidBrush(Color.Black);
            // collapseImage and expandImage come from the resources and are disposed with the
            // other drawing objects.
            collapseImage = Resources.Collapse_Sign_Open;
            expandImage = Resources.Collapse_Sign_Close;
            UseShadowing = true;
            relationListAssociated = new List<RelationBase>();
            InitContextMenu();
            UpdateRelations();
            InitConnectorPoints();
            InitMarkers();
            base.InitializeComponents();
        }

        protected override void InitRegion()
        {
            // Does nothing while _initLevel is zero or below. After that, the old path and region
            // are disposed and a new single-rectangle region is built from the current
            // _clientRectangle, which is 0, 0, minWidth, 60 at the start.
            if (_initLevel > 0)
            {
                if (normalRegionPath != null)
                {
                    normalRegionPath.Dispose();
                }
                if (_region != null)
                {
                    _region.Dispose();
                }
                normalRegionPath = new GraphicsPath();
                normalRegionPath.StartFigure();
                normalRegionPath.AddRectangle(_clientRectangle);
                normalRegionPath.CloseFigure();
                _region = new Region(normalRegionPath);
            }
        }
        #endregion
    }
}
