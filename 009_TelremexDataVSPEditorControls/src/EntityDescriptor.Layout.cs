// Members of EntityDescriptor that the other parts (EntityDescriptor.cs, .2 to .5) call but none of
// them declares: the header and footer strips, the layout steps, the widening and selection marker
// helpers and the ISelectedControl members. Written from their callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    public partial class EntityDescriptor : VirtualControlBase, ISelectedControl, IRelationControl
    {
        /// <summary>
        /// Width of the strip along the left and right edge where a drag widens the entity.
        /// </summary>
        private const int WIDENING_AREA_WIDTH = 4;
        /// <summary>
        /// Side length in pixels of the resize grip and of the two square selection anchors.
        /// </summary>
        private const int ANCHOR_SIZE = 5;

        private int _initLevel;
        private bool rootContainerInFocus = true;
        /// <summary>
        /// Grab offset inside the entity. HandleAccordionGroupMouseMove subtracts it from X and Y
        /// to place the moving marker's press.
        /// </summary>
        private Point _mouseDownOffset;
        private Point _mouseDownLocation;
        private Rectangle _wideningRectangle;
        private Color _shadowColor = DrawingResources.Colors.ShadowLight;
        private SolidBrush _shadowSolidBrush;
        private Pen _markerPen;
        private SolidBrush _mainBrush;
        private SolidBrush _shadowBrush;
        private Rectangle _iconMovePoint;
        private Rectangle _anchorLeftTop;
        private Rectangle _anchorRightBottom;
        private Pen _shadowPen;
        private Rectangle _psLeft;
        private GraphicsPath _rightBottomShadowBackGroundPath;
        private GraphicsPath _headerShadowBackGroundPath;
        private GraphicsPath _bottomShadowBackGroundPath;

        // Read and written by the outline layout methods of EntityDescriptor.Geometry.cs.
        private int _cornerRadius = 8;
        private bool _hidePrimaryKey;
        private Color _catalogColor = DrawingResources.Colors.HighlightBorder;
        private Color _anchorStartColor = DrawingResources.Colors.HighlightLight;
        private Color _anchorEndColor = DrawingResources.Colors.HighlightDark;
        private Pen _catalogPen;
        private LinearGradientBrush _leftAnchorBrush;
        private LinearGradientBrush _rightAnchorBrush;
        private GraphicsPath _roundRectanglePath;
        private GraphicsPath _shadowRoundRectanglePath;
        private Rectangle _headerRectangle;
        private Rectangle _primaryKeyRectangle;
        private Rectangle _columnsRectangle;
        private Rectangle _textRectangle;
        private Rectangle _deleteButtonRectangle;
        private Rectangle _propertyButtonRectangle;
        private Rectangle _propertyButtonMarkRectangle;
        private Rectangle _outerBoundingRectangle;
        private Rectangle _innerBoundingRectangle;
        private Rectangle _leftAnchorRectangle;
        private Rectangle _leftAnchorShadowRectangle;
        private Rectangle _rightAnchorRectangle;
        private Rectangle _rightAnchorShadowRectangle;

        #region ISelectedControl
        public bool RootContainerInFocus
        {
            get { return this.rootContainerInFocus; }
            set
            {
                // Repaints only when the focus state actually changes.
                if (this.rootContainerInFocus != value)
                {
                    this.rootContainerInFocus = value;
                    Invalidate();
                }
            }
        }

        public bool Selected
        {
            get { return this.isSelected; }
            set { SetSelected(value); }
        }

        /// <summary>
        /// The editor that hosts the diagram of this entity, or null.
        /// </summary>
        public object RootControl
        {
            get { return EntityDiagram == null ? null : EntityDiagram.Editor; }
        }
        #endregion

        /// <summary>
        /// Left edge set by a finished widening drag; raises EntityLocationChanged.
        /// </summary>
        internal int WideningX
        {
            get { return X; }
            set { UpdateX(value); }
        }

        /// <summary>
        /// Width set by a finished widening drag (the marker keeps it at least minWidth); raises
        /// EntitySizeChanged.
        /// </summary>
        internal int WideningWidth
        {
            get { return Width; }
            set { UpdateWidth(value); }
        }

        #region Layout
        private void InitHeader()
        {
            // The header runs the full width along the top edge and keeps its own height.
            header.ClientRectangle = new Rectangle(X, Y, Width, header.Height);
        }

        private void InitAccordionGroup()
        {
            accordionGroup.X = X;
            // The sections begin directly under the header; their height is left to the accordion
            // group.
            accordionGroup.Y = Y + header.Height;
            accordionGroup.Width = Width;
        }

        private void InitFooter()
        {
            // The footer is pinned to the bottom edge, so it follows changes of Height. Example:
            // Y=100, Height=200 and a 10-pixel footer put its top at 290.
            footer.ClientRectangle = new Rectangle(X, Bottom - footer.Height, Width, footer.Height);
        }

        /// <summary>
        /// Builds the outline and the shadow paths around the current bounds.
        /// </summary>
        private void InitClock()
        {
            if (outlinePath != null)
                outlinePath.Dispose();
            outlinePath = new GraphicsPath();
            // Width - 1 and Height - 1 keep the stroke inside the bounds, because GDI+ draws a
            // rectangle's outline one pixel past its right and bottom edges.
            outlinePath.AddRectangle(new Rectangle(X, Y, Width - 1, Height - 1));

            // Reaches one pixel further left and up, but ends at the entity's own Right and
            // Bottom.
            _psLeft = new Rectangle(X - 1, Y - 1, Width + 1, Height + 1);
            // The shadow is the entity rectangle shifted down and right by _shadowRange. Example:
            // X=10, Y=20 and a range of 4 give a corner at (14, 24).
            Rectangle shadow = new Rectangle(X + _shadowRange, Y + _shadowRange, Width, Height);
            if (_rightBottomShadowBackGroundPath != null)
                _rightBottomShadowBackGroundPath.Dispose();
            _rightBottomShadowBackGroundPath = new GraphicsPath();
            // A strip _shadowRange wide that starts at the entity's Right edge, so it lies beside
            // the entity rather than under it.
            _rightBottomShadowBackGroundPath.AddRectangle(new Rectangle(Right, shadow.Y, _shadowRange, shadow.Height));
            if (_headerShadowBackGroundPath != null)
                _headerShadowBackGroundPath.Dispose();
            _headerShadowBackGroundPath = new GraphicsPath();
            // A band as high as the header, shifted by the same offset as the shadow.
            _headerShadowBackGroundPath.AddRectangle(new Rectangle(shadow.X, shadow.Y, Width, header.Height));
            if (_bottomShadowBackGroundPath != null)
                _bottomShadowBackGroundPath.Dispose();
            _bottomShadowBackGroundPath = new GraphicsPath();
            // A strip _shadowRange high that starts at the entity's Bottom, shifted right like the
            // shadow.
            _bottomShadowBackGroundPath.AddRectangle(new Rectangle(shadow.X, Bottom, shadow.Width, _shadowRange));
        }

        private void UpdateLeftConnectorRectangle()
        {
            // The left connector sits outside the entity, ending at its Left edge, with its top
            // level with the top of the sections.
            leftConnectorRectangle.X = Left - leftConnectorRectangle.Width;
            leftConnectorRectangle.Y = Top + header.Height;
        }

        private void UpdateRightConnectorRectangle()
        {
            // The right connector starts at the Right edge, also just below the header.
            rightConnectorRectangle.X = Right;
            rightConnectorRectangle.Y = Top + header.Height;
        }

        private void UpdateLeftConnectorPoint()
        {
            // The point is the midpoint of the outer edge, and the plug-in point takes the same
            // value. Example: a 10x16 rectangle at (90, 120) gives (90, 128).
            leftConnectorPoint = new Point(leftConnectorRectangle.Left, leftConnectorRectangle.Top + leftConnectorRectangle.Height / 2);
            leftPlugInConnPoint = leftConnectorPoint;
        }

        private void UpdateRightConnectorPoint()
        {
            rightConnectorPoint = new Point(rightConnectorRectangle.Right, rightConnectorRectangle.Top + rightConnectorRectangle.Height / 2);
            rightPlugInConnPoint = rightConnectorPoint;
        }

        private void InitConnectorPoints()
        {
            UpdateLeftConnectorPoint();
            UpdateRightConnectorPoint();
        }

        private void UpdateHorizontalLayout()
        {
            // A change of width only re-lays the sections; the widening rectangle just follows the
            // client rectangle.
            _wideningRectangle = _clientRectangle;
            InitAccordionGroup();
        }

        private void UpdateVerticalLayout()
        {
            _wideningRectangle = _clientRectangle;
            // The grip sits inside the lower right corner. With Right=300 and Bottom=250 it covers
            // x 295..299 and y 245..249.
            resizeGripRectangle = new Rectangle(Right - ANCHOR_SIZE, Bottom - ANCHOR_SIZE, ANCHOR_SIZE, ANCHOR_SIZE);
            // Only the points are derived here, not the connector rectangles. The rectangles must
            // already be placed, as InitMarkers does before calling this.
            UpdateLeftConnectorPoint();
            UpdateRightConnectorPoint();
        }

        private void UpdateSelectedMarkers()
        {
            // Extends two pixels beyond the left and top edges and one pixel beyond the right and
            // bottom.
            _iconMovePoint = new Rectangle(X - 2, Y - 2, Width + 3, Height + 3);
            // The anchors sit diagonally outside the corners: the top-left one ends at (X, Y) and
            // the bottom-right one starts at (Right, Bottom).
            _anchorLeftTop = new Rectangle(X - ANCHOR_SIZE, Y - ANCHOR_SIZE, ANCHOR_SIZE, ANCHOR_SIZE);
            _anchorRightBottom = new Rectangle(Right, Bottom, ANCHOR_SIZE, ANCHOR_SIZE);
        }

        /// <summary>
        /// Brings the lines of the relations attached to this entity up to date.
        /// </summary>
        private void UpdateRelations()
        {
            foreach (RelationBase relation in relationListAssociated)
            {
                relation.CheckVisibleStatus();
            }
        }

        /// <summary>
        /// Creates the pens and brushes, then lays the parts out for the first time. Initialisation
        /// is complete afterwards, so InitRegion builds the region from then on.
        /// </summary>
        private void InitMarkers()
        {
            // Each pen and brush is created only when missing, so a repeated call reuses them; the
            // layout steps below run on every call.
            if (borderPen == null)
                borderPen = new Pen(borderColor);
            if (_markerPen == null)
            {
                _markerPen = new Pen(DrawingResources.Colors.Selection);
                _markerPen.DashStyle = DashStyle.Dot;
            }
            if (_mainBrush == null)
                _mainBrush = new SolidBrush(DrawingResources.Colors.Selection);
            if (_shadowBrush == null)
                _shadowBrush = new SolidBrush(DrawingResources.Colors.ShadowDark);
            if (_shadowPen == null)
                _shadowPen = new Pen(DrawingResources.Colors.ShadowDark);
            // Incremented on every call, before the layout steps run.
            _initLevel++;
            InitHeader();
            InitAccordionGroup();
            InitFooter();
            InitClock();
            // The connector rectangles are placed before UpdateVerticalLayout, because it computes
            // the connector points from them.
            UpdateLeftConnectorRectangle();
            UpdateRightConnectorRectangle();
            UpdateVerticalLayout();
            UpdateSelectedMarkers();
        }
        #endregion

        #region Mouse helpers
        private bool IsInLeftWideningArea(int x, int y)
        {
            // Example: Left=100 gives x 100..103, over the full height with the bottom edge
            // excluded.
            return x >= Left && x < Left + WIDENING_AREA_WIDTH && y >= Top && y < Bottom;
        }

        private bool IsInRightWideningArea(int x, int y)
        {
            // The mirror image of the left strip: Right=300 gives x 296..299.
            return x >= Right - WIDENING_AREA_WIDTH && x < Right && y >= Top && y < Bottom;
        }

        private bool IsInWideningArea(int x, int y)
        {
            return IsInLeftWideningArea(x, y) || IsInRightWideningArea(x, y);
        }

        private bool HandleHeaderMouseMove(int x, int y)
        {
            return header.IsVisible(x, y);
        }

        /// <summary>
        /// True over the sections. Dragging the sections of a selected entity with the left button
        /// starts the diagram's moving marker, grabbed at the offset taken when the button went down.
        /// </summary>
        private bool HandleAccordionGroupMouseMove(int x, int y)
        {
            // A point outside the sections returns false before any marker can be created.
            if (!accordionGroup.ClientRectangle.Contains(x, y))
                return false;
            // A marker starts only if none exists yet, so further moves during the same drag do
            // not create another.
            if (Selected && Control.MouseButtons == MouseButtons.Left
                && EntityDiagram != null && EntityDiagram.MovingMarker == null)
            {
                EntityDiagram.MovingMarker = new MovingMarker(this);
                // A simulated left press with one click and no wheel delta, at the entity's
                // position minus the grab offset.
                EntityDiagram.MovingMarker.MouseDown(new MouseEventArgs(MouseButtons.Left, 1,
                    X - _mouseDownOffset.X, Y - _mouseDownOffset.Y, 0));
            }
            return true;
        }
        #endregion

        #region Nested classes
        /// <summary>
        /// Title strip at the top of the entity; pressing it selects the entity.
        /// </summary>
        public class Header : VirtualControlBase
        {
            /// <summary>
            /// Drawn centred in the header; empty by default.
            /// </summary>
            public string Title = string.Empty;
            private SolidBrush _backBrush;
            private SolidBrush _titleBrush;
            private Font _titleFont;

            public Header(EntityDescriptor parent)
                : base(parent)
            {
            }

            public new EntityDescriptor Parent
            {
                get { return base.Parent as EntityDescriptor; }
            }

            protected override void InitializeComponents()
            {
                // Placeholder bounds of 100x20 until InitHeader sets the header's position and
                // width.
                _clientRectangle = new Rectangle(0, 0, 100, 20);
                _backBrush = new SolidBrush(DrawingResources.Colors.HighlightMedium);
                _titleBrush = new SolidBrush(Color.Black);
                _titleFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold, GraphicsUnit.Pixel);
                base.InitializeComponents();
            }

            protected override void InitRegion()
            {
                if (_region != null)
                    _region.Dispose();
                // The hit region is the whole rectangle and is rebuilt after every move and
                // resize.
                _region = new Region(_clientRectangle);
            }

            protected override void OnLocationChanged(LocationChangedArgs e)
            {
                InitRegion();
            }

            protected override void OnSizeChanged(SizeChangedArgs e)
            {
                InitRegion();
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // Only a left press inside the header selects the parent entity; other buttons are
                // ignored.
                if (e.Button == MouseButtons.Left && IsVisible(e.X, e.Y) && Parent != null)
                    Parent.Selected = true;
            }

            protected override void OnPaintBackground(Graphics g)
            {
                g.FillRectangle(_backBrush, _clientRectangle);
            }

            protected override void OnPaint(Graphics g)
            {
                g.DrawString(Title, _titleFont, _titleBrush, _clientRectangle, DrawingResources.StringFormats.Centered);
            }

            protected override void Dispose(bool disposing)
            {
                // The _disposed check means the brushes and font are released only once, even if
                // Dispose runs again.
                if (!_disposed && disposing)
                {
                    _backBrush.Dispose();
                    _titleBrush.Dispose();
                    _titleFont.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Closing strip at the bottom of the entity.
        /// </summary>
        public class Footer : VirtualControlBase
        {
            private SolidBrush _backBrush;

            public Footer(EntityDescriptor parent)
                : base(parent)
            {
            }

            protected override void InitializeComponents()
            {
                // Placeholder bounds of 100x10; InitFooter later places the footer against the
                // entity's bottom edge.
                _clientRectangle = new Rectangle(0, 0, 100, 10);
                _backBrush = new SolidBrush(DrawingResources.Colors.HighlightLight);
                base.InitializeComponents();
            }

            protected override void InitRegion()
            {
                if (_region != null)
                    _region.Dispose();
                _region = new Region(_clientRectangle);
            }

            protected override void OnLocationChanged(LocationChangedArgs e)
            {
                InitRegion();
            }

            protected override void OnSizeChanged(SizeChangedArgs e)
            {
                InitRegion();
            }

            protected override void OnPaintBackground(Graphics g)
            {
                g.FillRectangle(_backBrush, _clientRectangle);
            }

            protected override void Dispose(bool disposing)
            {
                // As with the header, the brush is released only on the first disposing call.
                if (!_disposed && disposing)
                    _backBrush.Dispose();
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
