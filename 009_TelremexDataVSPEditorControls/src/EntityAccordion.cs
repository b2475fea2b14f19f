/*
 * Draws a collapsible panel with a header strip on top and a list of rows below it, all painted
 * onto a shared Graphics surface. EntityAccordion owns one Header and one ListBox, keeps them
 * stacked at its own position and width, forwards mouse and paint calls to both, and sets its own
 * height from theirs. The ListBox keeps its rows in a dictionary keyed by data object and lays
 * them out one row height apart. Each ListBoxItem draws an icon, text taken from its data, and
 * optional connector images at its edges that relations attach to. Selection and focus colors flow
 * into per-control brushes, and repaint requests climb to an EntityDescriptor ancestor when there
 * is one.
 */
#region Using

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data.VSPEditor.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;


#endregion

namespace Telremex.Data.VSPEditor.Controls
{
    /// <summary>
    /// Stacks the header above the list. Height is the header height alone when collapsed, and
    /// header plus list when expanded.
    /// </summary>
    public class EntityAccordion : VirtualControlBase
    {
        #region Event Handles

        /// <summary>
        /// Raised after every size change of this accordion, including height changes caused by
        /// collapsing or by the list growing or shrinking.
        /// </summary>
        public event EventHandler<SizeChangedArgs> SizeChanged;

        #endregion

        /// <summary>
        /// True while the list is hidden. It is changed only through SetCollapse, so the height and
        /// the list's visibility stay in step.
        /// </summary>
        private bool _collapse;
        private Header _header;
        private ListBox _list;

        /// <summary>
        /// Outline of the client rectangle. InitRegion rebuilds it and Dispose frees it.
        /// </summary>
        private GraphicsPath _regionGraphicsPath;

        #region Class Constructor

        public EntityAccordion(EntityAccordionGroup parent)
            : base(parent)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting the value it already has does nothing. A real change hides or shows the list and
        /// resizes the accordion.
        /// </summary>
        public bool Collapse
        {
            get { return _collapse; }
            set { SetCollapse(value); }
        }

        public Header HeaderBox
        {
            get { return _header; }
        }

        public GraphicsPath RegionGraphicsPath
        {
            get { return _regionGraphicsPath; }
        }

        public ListBox List
        {
            get { return _list; }
        }

        /// <summary>
        /// Stored on the header, so it can only be used after InitializeComponents has created the
        /// header.
        /// </summary>
        public string Title
        {
            get { return _header.Title; }
            set { _header.Title = value; }
        }

        public new EntityAccordionGroup Parent
        {
            get { return base.Parent as EntityAccordionGroup; }
            set { base.Parent = value; }
        }

        #endregion

        #region Methods

        #region Event Handles

        /// <summary>
        /// Moves both children with the accordion: the header to the same corner and the list
        /// directly under it. For example, at (10, 40) with a 20-pixel header, the list lands at
        /// (10, 60).
        /// </summary>
        protected override void OnLocationChanged(LocationChangedArgs e)
        {
            InitRegion();

            _header.X = X;
            _header.Y = Y;

            _list.X = X;
            _list.Y = Y + _header.Height;
        }

        /// <summary>
        /// Passes every press to both children without a hit test. Each child checks for itself
        /// whether the point falls inside it.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            _header.MouseDown(e);
            _list.MouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            _header.MouseUp(e);
            _list.MouseUp(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _header.MouseLeave(e);
            _list.MouseLeave(e);
        }

        /// <summary>
        /// Only the list draws in the top layer, where its rows paint their connector images.
        /// </summary>
        protected override void OnPaintTop(Graphics g)
        {
            if (!Visible)
                return;

            _list.PaintTop(g);
        }

        /// <summary>
        /// The header is drawn first and the list after it.
        /// </summary>
        protected override void OnPaint(Graphics g)
        {
            if (!Visible)
                return;

            _header.Paint(g);
            _list.Paint(g);
        }

        protected override void OnPaintBackground(Graphics g)
        {
            if (!Visible)
                return;

            _header.PaintBackground(g);
            _list.PaintBackground(g);
        }

        /// <summary>
        /// Only the list takes part in the clear pass.
        /// </summary>
        protected override void OnPaintClear(Graphics g, Color c)
        {
            _list.PaintClear(g, c);
        }

        /// <summary>
        /// Width changes rebuild the region and stretch both children to the new width. Height
        /// changes come from ResetHeight and are only passed on to subscribers.
        /// </summary>
        protected override void OnSizeChanged(SizeChangedArgs e)
        {
            if (e.WidthChanged)
            {
                InitRegion();

                _header.Width = Width;
                _list.Width = Width;
            }

            if (SizeChanged != null)
                SizeChanged(this, e);
        }

        #endregion

        /// <summary>
        /// Gives the painter this accordion just received to both children, so they draw on the
        /// same surface. The list then passes it on to its rows.
        /// </summary>
        protected override void SetControlPainter(IControlPainter p)
        {
            base.SetControlPainter(p);

            _header.ControlPainter = _controlPainter;
            _list.ControlPainter = _controlPainter;
        }

        /// <summary>
        /// Factory hook called from InitializeComponents. Override it to supply a header subclass,
        /// such as the generic Header.
        /// </summary>
        protected virtual Header CreateHeader()
        {
            return new Header(this);
        }

        protected virtual ListBox CreateListBox()
        {
            return new ListBox(this);
        }

        /// <summary>
        /// The _disposed guard makes a second call do nothing. Only the region path is freed here,
        /// and then the base class does its own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing
                    && _regionGraphicsPath != null)
                {
                    _regionGraphicsPath.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The children must exist before InitChildBounds runs, because it reads and sets both of
        /// them. The default client area is 100 by 20.
        /// </summary>
        protected override void InitializeComponents()
        {
            _header = CreateHeader();
            _list = CreateListBox();

            _clientRectangle = new Rectangle(0, 0, 100, 20);
            InitChildBounds();

            base.InitializeComponents();
        }

        /// <summary>
        /// Skipped while the width is zero, so a control with no width yet keeps its old path and
        /// region. Otherwise the previous path and region are disposed, which frees their GDI
        /// objects, and a new rectangle over _clientRectangle replaces them.
        /// </summary>
        protected override void InitRegion()
        {
            if (Width > 0)
            {
                if (_regionGraphicsPath != null)
                    _regionGraphicsPath.Dispose();

                if (_region != null)
                    _region.Dispose();

                _regionGraphicsPath = new GraphicsPath();
                _regionGraphicsPath.StartFigure();
                _regionGraphicsPath.AddRectangle(_clientRectangle);
                _regionGraphicsPath.CloseFigure();
                _region = new Region(_regionGraphicsPath);
            }
        }

        /// <summary>
        /// Hides or shows the list and then recomputes the height, which raises SizeChanged through
        /// OnSizeChanged.
        /// </summary>
        private void SetCollapse(bool value)
        {
            if (_collapse != value)
            {
                _collapse = value;

                if (_collapse)
                    _list.Hide();
                else
                    _list.Show();

                ResetHeight();
            }
        }

        /// <summary>
        /// Example: a 20-pixel header and a list of three 17-pixel rows give 71 when expanded and
        /// 20 when collapsed. The list calls this whenever its own height changes.
        /// </summary>
        private void ResetHeight()
        {
            if (_collapse)
                Height = _header.Height;
            else
                Height = _header.Height + _list.Height;
        }

        /// <summary>
        /// Same placement as OnLocationChanged, plus the width. It is used during initialization,
        /// before any location event has fired.
        /// </summary>
        private void InitChildBounds()
        {
            _header.X = X;
            _header.Y = Y;
            _header.Width = Width;

            _list.X = X;
            _list.Y = Y + _header.Height;
            _list.Width = Width;
        }

        #endregion

        #region Nested classes

        #region Nested class Base Class

        /// <summary>
        /// A header strip with a toggle image at its left and a title after it. Clicking the image
        /// flips the parent's Collapse; clicking anywhere else in the header selects it.
        /// </summary>
        public class Header : VirtualControlBase, ISelectedControl
        {
            /// <summary>
            /// Optional object the header stands for. When it is null, DataItem falls back to
            /// Title.
            /// </summary>
            protected object _dataItem;
            /// <summary>
            /// A plain field, so changing it does not trigger a repaint.
            /// </summary>
            public string Title = string.Empty;
            /// <summary>
            /// Armed by a left press on the toggle image and cleared by the matching release or by
            /// the mouse leaving.
            /// </summary>
            private bool _isCollapseMouseDown;
            /// <summary>
            /// Starts true, so a selected header shows the in-focus selection color until told
            /// otherwise.
            /// </summary>
            private bool _isRootContainerInFocus = true;
            private bool _isSelected;
            /// <summary>
            /// Box the title text is drawn in, placed after the toggle image.
            /// </summary>
            private RectangleF _rectangleF;
            private Rectangle _rectangleForCollapseImage;
            private GraphicsPath _regionGraphicsPath;
            private Color _backColor = DrawingResources.Colors.HighlightLight;
            private Color _selectedBackColorInFocus = DrawingResources.Colors.Selection;
            private Color _selectedBackColorLostFocus = DrawingResources.Colors.Control;
            private Color _selectedTitleColor = Color.White;
            private Color _titleColor = Color.Black;
            private SolidBrush _backBrush;
            private Image _imageCollapse;
            private Image _imageExpand;
            private SolidBrush _titleBrush;
            private Font _titleFont;

            #region Class Constructor

            public Header(EntityAccordion parent)
                : base(parent)
            {
            }

            #endregion

            #region Properties

            public bool Selected
            {
                get { return _isSelected; }
                set { SetSelected(value); }
            }

            /// <summary>
            /// While Title is non-null this never returns null, because with no item set it returns
            /// the Title string. The setter compares by reference.
            /// </summary>
            public object DataItem
            {
                get
                {
                    if (_dataItem != null)
                        return _dataItem;
                    else
                        return Title;
                }
                set
                {
                    if (_dataItem != value)
                        _dataItem = value;
                }
            }

            /// <summary>
            /// Each color setter stores the new value but pushes it into the live brush only when
            /// that color is the one currently shown. For example, a TitleColor set while selected
            /// takes effect on deselect, when InitializeTitleBrush picks it up.
            /// </summary>
            public Color TitleColor
            {
                get { return _titleColor; }
                set
                {
                    if (_titleColor != value)
                    {
                        _titleColor = value;
                        if (!Selected)
                            _titleBrush.Color = value;
                    }
                }
            }

            public Color SelectedTitleColor
            {
                get { return _selectedTitleColor; }
                set
                {
                    if (_selectedTitleColor != value)
                    {
                        _selectedTitleColor = value;
                        if (Selected)
                            _titleBrush.Color = value;
                    }
                }
            }

            public Color BackColor
            {
                get { return _backColor; }
                set
                {
                    if (_backColor != value)
                    {
                        _backColor = value;

                        if (!Selected)
                            _backBrush.Color = value;
                    }
                }
            }

            /// <summary>
            /// Shown only when the header is selected and its root container has focus. The
            /// lost-focus color covers the case of selected without focus.
            /// </summary>
            public Color SelectedBackColorInFocus
            {
                get { return _selectedBackColorInFocus; }
                set
                {
                    if (_selectedBackColorInFocus != value)
                    {
                        _selectedBackColorInFocus = value;
                        if (Selected && RootContainerInFocus)
                            _backBrush.Color = value;
                    }
                }
            }

            public Color SelectedBackColorLostFocus
            {
                get { return _selectedBackColorLostFocus; }
                set
                {
                    if (_selectedBackColorLostFocus != value)
                    {
                        _selectedBackColorLostFocus = value;
                        if (Selected && !RootContainerInFocus)
                            _backBrush.Color = value;
                    }
                }
            }

            public GraphicsPath RegionGraphicsPath
            {
                get { return _regionGraphicsPath; }
            }

            public EntityAccordion Parent
            {
                get { return base.Parent as EntityAccordion; }
                set { base.Parent = value; }
            }

            public bool RootContainerInFocus
            {
                get { return _isRootContainerInFocus; }
                set { SetRootContainerInFocus(value); }
            }

            /// <summary>
            /// Climbs from the diagram the painter draws on, through two Panels and a
            /// SplitContainer, to an Editor. Any other chain of parents, or no painter at all,
            /// gives null.
            /// </summary>
            public virtual object RootControl
            {
                get
                {
                    EntityDiagram diagram = _controlPainter == null || _controlPainter.Control == null
                                                ? null
                                                : _controlPainter.Control as EntityDiagram;
                    if (diagram != null
                        && diagram.Parent is System.Windows.Forms.Panel
                        && diagram.Parent.Parent is System.Windows.Forms.Panel
                        && diagram.Parent.Parent.Parent is System.Windows.Forms.SplitContainer
                        && diagram.Parent.Parent.Parent.Parent is Editor)
                    {
                        return diagram.Parent.Parent.Parent.Parent;
                    }
                    return null;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Hit test for the toggle image only, against the box set by InitCollapseImageLocation
            /// and InitLayout.
            /// </summary>
            public bool IsVisibleInCollapseImage(int x, int y)
            {
                return Renderers.SpecialRenderers.Contains(_rectangleForCollapseImage, x, y);
            }

            /// <summary>
            /// Rebuilds the region and moves the title and toggle image along with the header.
            /// Their sizes stay as they were.
            /// </summary>
            protected override void OnLocationChanged(LocationChangedArgs e)
            {
                InitRegion();

                InitTitleLocation();
                InitCollapseImageLocation();
            }

            /// <summary>
            /// Only the left button counts. A press on the toggle image arms _isCollapseMouseDown
            /// and does not select. A press anywhere else inside the header selects it, unless it
            /// is already selected.
            /// </summary>
            protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    if (IsVisibleInCollapseImage(e.X, e.Y))
                    {
                        _isCollapseMouseDown = true;
                    }
                    else if (IsVisible(e.X, e.Y)
                        && !_isSelected)
                    {
                        Selected = true;
                    }
                }
            }

            /// <summary>
            /// Flips the parent's Collapse only when a left release over the toggle image follows a
            /// press on it. Parent is used without a null check here.
            /// </summary>
            protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left
                    && IsVisibleInCollapseImage(e.X, e.Y)
                    && _isCollapseMouseDown)
                {
                    _isCollapseMouseDown = false;
                    Parent.Collapse = !Parent.Collapse;
                }
            }

            /// <summary>
            /// Clearing the armed flag means a press that leaves and comes back will not toggle on
            /// release.
            /// </summary>
            protected override void OnMouseLeave(EventArgs e)
            {
                _isCollapseMouseDown = false;
            }

            /// <summary>
            /// Fills the background with the color InitializeBackBrush last chose, then draws the
            /// toggle image and the title over it.
            /// </summary>
            protected override void OnPaint(Graphics g)
            {
                g.FillRectangle(_backBrush, _clientRectangle);
                DrawCollapseImage(g);
                DrawTitle(g);
            }

            /// <summary>
            /// The title box keeps a fixed height of 18 and takes the width left after the toggle
            /// image and 3 pixels. For example, a 100-pixel header with a 10-pixel image gives a
            /// width of 87.
            /// </summary>
            protected override void OnSizeChanged(SizeChangedArgs e)
            {
                InitRegion();

                _rectangleF.Height = 18;
                _rectangleF.Width = Width - _imageExpand.Width - 3;
            }

            /// <summary>
            /// Frees the font, brushes, images and path held by this header, once, and then defers
            /// to the base class.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        if (_titleFont != null)
                            _titleFont.Dispose();

                        if (_titleBrush != null)
                            _titleBrush.Dispose();

                        if (_imageCollapse != null)
                            _imageCollapse.Dispose();

                        if (_imageExpand != null)
                            _imageExpand.Dispose();

                        if (_backBrush != null)
                            _backBrush.Dispose();

                        if (_regionGraphicsPath != null)
                            _regionGraphicsPath.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }

            /// <summary>
            /// Both brushes start from the unselected colors. The images are loaded before
            /// InitLayout because the layout reads their size.
            /// </summary>
            protected override void InitializeComponents()
            {
                _clientRectangle = new Rectangle(0, 0, 100, 20);
                _rectangleForCollapseImage = new Rectangle();
                _rectangleF = new RectangleF();
                _backBrush = new SolidBrush(BackColor);
                _imageCollapse = Resources.Collapse_Sign_Open_11;
                _imageExpand = Resources.Collapse_Sign_Close_11;
                _titleBrush = new SolidBrush(TitleColor);
                _titleFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular, GraphicsUnit.Pixel);
                InitLayout();

                base.InitializeComponents();
            }

            /// <summary>
            /// Unlike the other InitRegion overrides, this one also needs a positive height before
            /// it rebuilds.
            /// </summary>
            protected override void InitRegion()
            {
                if (Width > 0 && Height > 0)
                {
                    if (_regionGraphicsPath != null)
                        _regionGraphicsPath.Dispose();

                    if (_region != null)
                        _region.Dispose();

                    _regionGraphicsPath = new GraphicsPath();
                    _regionGraphicsPath.StartFigure();
                    _regionGraphicsPath.AddRectangle(_clientRectangle);
                    _regionGraphicsPath.CloseFigure();
                    _region = new Region(_regionGraphicsPath);
                }
            }

            /// <summary>
            /// If the chain above is accordion, group and then an EntityDescriptor, the whole
            /// descriptor is repainted. Otherwise only this header is invalidated.
            /// </summary>
            public override void Invalidate()
            {
                if (Parent != null
                    && Parent.Parent != null
                    && Parent.Parent.Parent is EntityDescriptor)
                {
                    Parent.Parent.Parent.Invalidate();
                }
                else
                {
                    base.Invalidate();
                }
            }

            /// <summary>
            /// Focus only matters to the selected background, so only the back brush is refreshed.
            /// </summary>
            private void SetRootContainerInFocus(bool value)
            {
                if (_isRootContainerInFocus != value)
                {
                    _isRootContainerInFocus = value;

                    InitializeBackBrush();
                    Invalidate();
                }
            }

            /// <summary>
            /// On select, this header is registered with the Editor's SelectedControlManager, if an
            /// Editor is found, before the flag changes. Deselecting does not touch the manager.
            /// Both brushes are then recolored and a repaint is requested.
            /// </summary>
            private void SetSelected(bool value)
            {
                if (_isSelected != value)
                {
                    if (value
                        && RootControl is Editor)
                    {
                        ((Editor)RootControl).SelectedControlManager.SelectedControl = this;
                    }
                    _isSelected = value;

                    InitializeBackBrush();
                    InitializeTitleBrush();
                    Invalidate();
                }
            }

            /// <summary>
            /// Shows the _imageExpand picture while the parent is collapsed and _imageCollapse
            /// while it is expanded.
            /// </summary>
            protected virtual void DrawCollapseImage(Graphics g)
            {
                if (IsCollapsed)
                {
                    g.DrawImage(_imageExpand, _rectangleForCollapseImage);
                }
                else
                {
                    g.DrawImage(_imageCollapse, _rectangleForCollapseImage);
                }
            }

            protected virtual void DrawTitle(Graphics g)
            {
                g.DrawString(Title, _titleFont, _titleBrush, _rectangleF, DrawingResources.StringFormats.LeftAligned);
            }

            /// <summary>
            /// False when there is no parent, so a header without one draws the expanded state.
            /// </summary>
            private bool IsCollapsed
            {
                get { return Parent != null && Parent.Collapse; }
            }

            /// <summary>
            /// Unselected uses BackColor; selected uses the in-focus or lost-focus color. The brush
            /// is created only if missing; otherwise the existing brush is recolored, so no new GDI
            /// object is made.
            /// </summary>
            private void InitializeBackBrush()
            {
                if (_backBrush == null)
                {
                    if (_isSelected)
                    {
                        if (_isRootContainerInFocus)
                            _backBrush = new SolidBrush(_selectedBackColorInFocus);
                        else
                            _backBrush = new SolidBrush(_selectedBackColorLostFocus);
                    }
                    else
                    {
                        _backBrush = new SolidBrush(_backColor);
                    }
                }
                else
                {
                    if (_isSelected)
                    {
                        if (_isRootContainerInFocus)
                            _backBrush.Color = _selectedBackColorInFocus;
                        else
                            _backBrush.Color = _selectedBackColorLostFocus;
                    }
                    else
                    {
                        _backBrush.Color = _backColor;
                    }
                }
            }

            /// <summary>
            /// Same pattern as InitializeBackBrush, choosing between TitleColor and
            /// SelectedTitleColor.
            /// </summary>
            private void InitializeTitleBrush()
            {
                if (_titleBrush == null)
                {
                    if (_isSelected)
                    {
                        _titleBrush = new SolidBrush(_selectedTitleColor);
                    }
                    else
                    {
                        _titleBrush = new SolidBrush(_titleColor);
                    }
                }
                else
                {
                    if (_isSelected)
                    {
                        _titleBrush.Color = _selectedTitleColor;
                    }
                    else
                    {
                        _titleBrush.Color = _titleColor;
                    }
                }
            }

            /// <summary>
            /// The toggle box takes the size of _imageExpand, so both toggle images are drawn at
            /// that size.
            /// </summary>
            private void InitLayout()
            {
                InitTitleLocation();
                _rectangleF.Height = 18;
                _rectangleF.Width = Width - _imageExpand.Width - 3;
                InitCollapseImageLocation();
                _rectangleForCollapseImage.Height = _imageExpand.Height;
                _rectangleForCollapseImage.Width = _imageExpand.Width;
            }

            /// <summary>
            /// The title starts 2 pixels after the toggle image and 1 pixel down. With Left at 0
            /// and a 10-pixel image, it starts at x 12.
            /// </summary>
            private void InitTitleLocation()
            {
                _rectangleF.X = Left + _imageExpand.Width + 2;
                _rectangleF.Y = Top + 1;
            }

            /// <summary>
            /// The toggle image sits 1 pixel in from the header's top-left corner.
            /// </summary>
            private void InitCollapseImageLocation()
            {
                _rectangleForCollapseImage.X = Left + 1;
                _rectangleForCollapseImage.Y = Top + 1;
            }

            #endregion
        }

        #endregion

        #region Nested class Generic type

        /// <summary>
        /// A typed view of the header's data. The dConverter and dEditor parameters only form part
        /// of the type.
        /// </summary>
        public sealed class Header<data, dConverter, dEditor> : Header
        {
            /// <summary>
            /// Casts the base value. When no item was set, the Title string is what gets cast to
            /// data.
            /// </summary>
            public new data DataItem
            {
                get { return (data)base.DataItem; }
                set { base.DataItem = value; }
            }

            #region Class Constructor

            public Header(EntityAccordion parent)
                : base(parent)
            {
            }

            #endregion
        }

        #endregion

        #region Nested class Container

        /// <summary>
        /// A vertical list of ListBoxItem rows keyed by their data objects. After every collection
        /// change, Height is reset to the row count times ItemHeight.
        /// </summary>
        public class ListBox : VirtualControlBase
        {
            /// <summary>
            /// Chooses the icon shown on every row.
            /// </summary>
            private AccordionListType _accordionListType;
            /// <summary>
            /// Row height in pixels, 17 by default.
            /// </summary>
            private int _itemHeight = 17;
            /// <summary>
            /// Rows keyed by data object. The enumeration order of Values is the row order used for
            /// layout.
            /// </summary>
            internal NotifyDictionary<object, ListBoxItem> _items = new NotifyDictionary<object, ListBoxItem>();
            private GraphicsPath _regionGraphicsPath;
            private Color _backColor = Color.White;
            private Color _textColor = Color.Black;
            private Color _selectedBackColorInFocus = DrawingResources.Colors.Selection;
            private Color _selectedBackColorLostFocus = DrawingResources.Colors.Control;
            private Color _selectedTextColor = Color.White;
            private Image _imageEntry;
            private Font _textFont;

            #region Class Constructor

            public ListBox(EntityAccordion parent)
                : base(parent)
            {
            }

            #endregion

            #region Properties

            public AccordionListType AccordionListType
            {
                get { return _accordionListType; }
                set { SetAccordionListType(value); }
            }

            public Color BackColor
            {
                get { return _backColor; }
                set
                {
                    if (_backColor != value)
                    {
                        _backColor = value;
                        ApplyBackColor();
                    }
                }
            }

            public int ItemHeight
            {
                get { return _itemHeight;  }
                set { SetItemHeight(value); }
            }

            public Image ListItemImage
            {
                get { return _imageEntry; }
            }

            public GraphicsPath RegionGraphicsPath
            {
                get { return _regionGraphicsPath; }
            }

            public Color SelectedBackColorInFocus
            {
                get { return _selectedBackColorInFocus; }
                set
                {
                    if (_selectedBackColorInFocus != value)
                    {
                        _selectedBackColorInFocus = value;
                        ApplySelectedBackColorInFocus();
                    }
                }
            }

            public Color SelectedBackColorLostFocus
            {
                get { return _selectedBackColorLostFocus; }
                set
                {
                    if (_selectedBackColorLostFocus != value)
                    {
                        _selectedBackColorLostFocus = value;
                        ApplySelectedBackColorLostFocus();
                    }
                }
            }

            public Color SelectedTextColor
            {
                get { return _selectedTextColor; }
                set
                {
                    if (_selectedTextColor != value)
                    {
                        _selectedTextColor = value;
                        ApplySelectedTextColor();
                    }
                }
            }

            public Color TextColor
            {
                get { return _textColor; }
                set
                {
                    if (_textColor != value)
                    {
                        _textColor = value;
                        ApplyTextColor();
                    }
                }
            }

            public Font TextFont
            {
                get { return _textFont; }
            }

            public new EntityAccordion Parent
            {
                get { return base.Parent as EntityAccordion; }
                set { base.Parent = value; }
            }

            internal IDictionary<object, ListBoxItem> Items
            {
                get { return _items; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Wraps the data in a new row and stores it under that data as the key. The
            /// CollectionChanged handler then places and sizes the row.
            /// </summary>
            public ListBoxItem Add(object item)
            {
                ListBoxItem i = new ListBoxItem(this, item);
                _items.Add(item, i);

                return i;
            }

            /// <summary>
            /// Moves an existing row under this list and keys it by its DataItem.
            /// </summary>
            public void Add(ListBoxItem item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");

                item.Parent = this;

                _items.Add(item.DataItem, item);
            }

            public void Clear()
            {
                _items.Clear();
            }

            public bool Remove(object item)
            {
                return _items.Remove(item);
            }

            /// <summary>
            /// Repositions each row under the list's new location in Values order, so row n goes to
            /// Y + n × ItemHeight.
            /// </summary>
            protected override void OnLocationChanged(LocationChangedArgs e)
            {
                InitRegion();
                int count = 0;
                foreach (ListBoxItem i in _items.Values)
                {
                    InitItemRect(i, count);
                    count++;
                }
            }

            /// <summary>
            /// Does nothing while hidden, so a collapsed accordion ignores clicks on its rows.
            /// Otherwise the first row containing the point gets the press and the search stops
            /// there.
            /// </summary>
            protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
            {
                if (!Visible)
                    return;

                foreach (ListBoxItem i in _items.Values)
                {
                    if (i.IsVisible(e.X, e.Y))
                    {
                        i.MouseDown(e);
                        break;
                    }
                }
            }

            /// <summary>
            /// The list does nothing on release, move, hover or leave.
            /// </summary>
            protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
            {

            }

            protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
            {

            }

            protected override void OnMouseHover(EventArgs e)
            {

            }

            protected override void OnMouseLeave(EventArgs e)
            {

            }

            /// <summary>
            /// Lets each row draw its connectors in the top layer.
            /// </summary>
            protected override void OnPaintTop(Graphics g)
            {
                if (!Visible)
                    return;

                foreach (ListBoxItem i in _items.Values)
                {
                    i.PaintTop(g);
                }
            }

            protected override void OnPaint(Graphics g)
            {
                if (!Visible)
                    return;

                foreach (ListBoxItem i in _items.Values)
                {
                    i.Paint(g);
                }
            }

            protected override void OnPaintBackground(Graphics g)
            {
                if (!Visible)
                    return;

                foreach (ListBoxItem i in _items.Values)
                {
                    i.PaintBackground(g);
                }
            }

            protected override void OnPaintClear(Graphics g, Color c)
            {
                foreach (ListBoxItem i in _items.Values)
                {
                    i.PaintClear(g, c);
                }
            }

            /// <summary>
            /// Width changes stretch every row to the list width. A height change without a width
            /// change makes the accordion recompute its own height, which is how adding rows makes
            /// the accordion taller.
            /// </summary>
            protected override void OnSizeChanged(SizeChangedArgs e)
            {
                if (e.WidthChanged)
                {
                    InitRegion();
                    foreach (ListBoxItem i in _items.Values)
                    {
                        ListBoxItem it = i;
                        it.Width = Width;
                    }
                }
                else if (e.HeightChanged)
                {
                    if (Parent != null)
                    {
                        Parent.ResetHeight();
                    }
                }
            }

            #endregion

            /// <summary>
            /// Passes the painter on to each row currently in the list.
            /// </summary>
            protected override void SetControlPainter(IControlPainter p)
            {
                base.SetControlPainter(p);

                foreach (ListBoxItem i in _items.Values)
                {
                    i.ControlPainter = _controlPainter;
                }
            }

            /// <summary>
            /// Frees the text font, entry icon and path this list holds, once, and then defers to
            /// the base class.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        if (_textFont != null)
                            _textFont.Dispose();

                        if (_imageEntry != null)
                            _imageEntry.Dispose();

                        if (_regionGraphicsPath != null)
                            _regionGraphicsPath.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }

            /// <summary>
            /// Subscribes to the dictionary before any row is added, so every later add is laid
            /// out. The list starts 0 pixels high.
            /// </summary>
            protected override void InitializeComponents()
            {
                _clientRectangle = new Rectangle(0, 0, 100, 0);
                _items.CollectionChanged += _items_CollectionChanged;
                _imageEntry = Resources.Column_Table_16;
                _textFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular, GraphicsUnit.Pixel);

                base.InitializeComponents();
            }

            protected override void InitRegion()
            {
                if (Width > 0)
                {
                    if (_regionGraphicsPath != null)
                        _regionGraphicsPath.Dispose();

                    if (_region != null)
                        _region.Dispose();

                    _regionGraphicsPath = new GraphicsPath();
                    _regionGraphicsPath.StartFigure();
                    _regionGraphicsPath.AddRectangle(_clientRectangle);
                    _regionGraphicsPath.CloseFigure();
                    _region = new Region(_regionGraphicsPath);
                }
            }
        
            /// <summary>
            /// Sends the new color to every row. Each row applies it only when that color matches
            /// its current selection and focus state.
            /// </summary>
            private void ApplyBackColor()
            {
                foreach (ListBoxItem i in _items.Values)
                {
                    i.BackColorChanged(_backColor);
                }
            }

            private void ApplySelectedBackColorInFocus()
            {
                foreach (ListBoxItem i in _items.Values)
                {
                    i.SelectedBackColorInFocusChanged(_selectedBackColorInFocus);
                }
            }

            private void ApplySelectedBackColorLostFocus()
            {
                foreach (ListBoxItem i in _items.Values)
                {
                    i.SelectedBackColorLostFocusChanged(_selectedBackColorLostFocus);
                }
            }

            private void ApplySelectedTextColor()
            {
                foreach (ListBoxItem i in _items.Values)
                {
                    i.SelectedTextColorChanged(_selectedTextColor);
                }
            }

            private void ApplyTextColor()
            {
                foreach (ListBoxItem i in _items.Values)
                {
                    i.TextColorChanged(_textColor);
                }
            }

            /// <summary>
            /// Recomputes the height first, then places and sizes every row again. Example: three
            /// rows with ItemHeight 20 give Height 60 and rows at Y, Y + 20 and Y + 40.
            /// </summary>
            private void ResetHeight()
            {
                int count = 0;
                UpdateHeight();
                foreach (ListBoxItem i in _items.Values)
                {
                    InitItemRect(i, count);
                    InitItemHeight(i);
                    count++;
                }
            }

            /// <summary>
            /// Rows times ItemHeight, so an empty list is 0 high.
            /// </summary>
            private void UpdateHeight()
            {
                Height = _items.Count * _itemHeight;
            }

            /// <summary>
            /// Swaps the icon shared by all rows to match the list type and repaints. Rows read the
            /// icon through their _image property when drawing.
            /// </summary>
            private void SetAccordionListType(AccordionListType value)
            {
                if (_accordionListType != value)
                {
                    _accordionListType = value;
                    if (_imageEntry != null)
                        _imageEntry.Dispose();

                    switch (_accordionListType)
                    {
                        case AccordionListType.ColumnOfTable:
                            _imageEntry = Resources.Column_Table_16;
                            break;
                        case AccordionListType.RelationColumnOfTable:
                            _imageEntry = Resources.Rel_Column_Table_16;
                            break;
                        case AccordionListType.Parameter:
                            _imageEntry = Resources.Parameter_In_16;
                            break;
                        case AccordionListType.ColumnOfDataObject:
                            _imageEntry = Resources.Column_Object_16;
                            break;
                    }

                    Invalidate();
                }
            }

            /// <summary>
            /// A real change re-lays out every row at the new height.
            /// </summary>
            private void SetItemHeight(int value)
            {
                if (_itemHeight != value)
                {
                    _itemHeight = value;
                    ResetHeight();
                }
            }

            /// <summary>
            /// On an add, the new row is placed in slot Count - 1 and given the row height and the
            /// list width. On a reset, every row is placed again by position. Any other action,
            /// such as a removal, leaves the rows where they are. Height is recomputed for every
            /// action, which can in turn resize the accordion.
            /// </summary>
            private void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                ListBoxItem item;
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // NewItems holds the added key/value pair, and only its first entry is read.
                    item = ((KeyValuePair<object, ListBoxItem>)e.NewItems[0]).Value;
                    if (item != null)
                    {
                        InitItemRect(item, _items.Count - 1);
                        InitItemHeight(item);
                        InitItemWidth(item);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    int count = 0;
                    foreach (ListBoxItem i in _items.Values)
                    {
                        InitItemRect(i, count);
                        count++;
                    }
                }

                UpdateHeight();
            }

            /// <summary>
            /// Counts rows from the top. With Y at 60 and ItemHeight 17, row 2 lands at y 94.
            /// </summary>
            private void InitItemRect(ListBoxItem item, int count)
            {
                item.X = X;
                item.Y = Y + count * _itemHeight;
            }

            private void InitItemHeight(ListBoxItem item)
            {
                item.Height = _itemHeight;
            }

            private void InitItemWidth(ListBoxItem item)
            {
                item.Width = Width;
            }
        }

        #endregion

        #region Nested class List Item

        /// <summary>
        /// One row of the list, with an icon, text taken from its data, and left and right
        /// connector images. It also keeps the relations that start at this row and registers them
        /// with the descriptor and the diagram.
        /// </summary>
        public class ListBoxItem : VirtualControlBase, ISelectedControl, IRelationControl
        {
            #region Event Handles

            public event EventHandler<LocationChangedArgs> LocationChanged;
            public event EventHandler<SizeChangedArgs> SizeChanged;

            #endregion

            /// <summary>
            /// Source of the row's text. It is changed only through SetDataItem, so _text follows
            /// it.
            /// </summary>
            protected object _dataItem;
            protected string _text = string.Empty;
            /// <summary>
            /// Created in InitializeComponents. The relation methods expect it to exist.
            /// </summary>
            private List<RelationBase> _relations;
            /// <summary>
            /// Number of uses of the left connector. The connector image is drawn while the count
            /// is above zero.
            /// </summary>
            private int _leftConnectorCount = 0;
            /// <summary>
            /// Chooses which pair of connector images is drawn. Defaults to ForeignColumn.
            /// </summary>
            private ConnectorType _connectorType = ConnectorType.ForeignColumn;
            private int _rightConnectorCount = 0;
            private EntityDescriptor _descriptor;
            private GraphicsPath _regionGraphicsPath;
            private bool _isRootContainerInFocus = true;
            private bool _isSelected = false;

            /// <summary>
            /// Points where relation lines meet the left and right connectors. They are updated
            /// together with the connector boxes.
            /// </summary>
            private Point _leftPlugInConnPoint;
            private Point _rightPlugInConnPoint;


            /// <summary>
            /// Box the row's icon is drawn in.
            /// </summary>
            private Rectangle _rectangle;

            /// <summary>
            /// Box the row's text is drawn in, after the icon.
            /// </summary>
            private RectangleF _rectangleF;
            private Rectangle _rectangleForLeftPlugIn;
            private Rectangle _rectangleForRightPlugIn;
            private Image _imageLeftForeignPlugIn;
            private Image _imageRightForeignPlugIn;
            private Image _imageLeftPlugIn;
            private Image _imageRightPlugIn;
            private Image _imageLeftMainPlugIn;
            private Image _imageRightMainPlugIn;
            private SolidBrush _backBrush;
            private SolidBrush _textBrush;

            #region Class Constructor

            /// <summary>
            /// A row with no data, so its text is empty.
            /// </summary>
            public ListBoxItem(ListBox parent)
                : this(parent, null)
            {
            }

            public ListBoxItem(ListBox parent, object data)
                : base(parent)
            {
                SetDataItem(data);
            }

            #endregion

            #region Properties

            public ConnectorType ConnectorType
            {
                get { return _connectorType; }
                set { ChangeConnectorType(value); }
            }

            public object DataItem
            {
                get { return _dataItem; }
                set { SetDataItem(value); }
            }

            /// <summary>
            /// The painter seen as an EntityDiagram, or null when the painter is something else.
            /// Setting it replaces the painter.
            /// </summary>
            public EntityDiagram EntityDiagram
            {
                get { return _controlPainter as EntityDiagram; }
                set { SetControlPainter(value); }
            }

            /// <summary>
            /// Looked up through the list, accordion and group, and cached once found. While the
            /// lookup gives null, it is retried on each read.
            /// </summary>
            public EntityDescriptor EntityDescriptor
            {
                get
                {
                    if (_descriptor == null)
                    {
                        _descriptor = Parent == null
                                          ? null
                                          : Parent.Parent == null
                                                ? null
                                                : Parent.Parent.Parent == null
                                                      ? null
                                                      : Parent.Parent.Parent.EntityDescriptor;
                    }
                    return _descriptor;
                }
            }

            /// <summary>
            /// False before InitializeComponents creates the list, and also while the list is
            /// empty.
            /// </summary>
            public bool HasRelation
            {
                get { return _relations != null && _relations.Count > 0; }
            }

            public new ListBox Parent
            {
                get { return base.Parent as ListBox; }
                set { base.Parent = value; }
            }

            public GraphicsPath RegionGraphicsPath
            {
                get { return _regionGraphicsPath; }
            }

            public string Text
            {
                get { return _text; }
            }

            public bool RootContainerInFocus
            {
                get { return _isRootContainerInFocus; }
                set { SetRootContainerInFocus(value); }
            }

            public Point LeftPlugInConnPoint
            {
                get { return _leftPlugInConnPoint; }
            }

            public Point RightPlugInConnPoint
            {
                get { return _rightPlugInConnPoint; }
            }

            public bool Selected
            {
                get { return _isSelected; }
                set { SetSelected(value); }
            }

            /// <summary>
            /// Same chain as the header's RootControl: diagram, two Panels, a SplitContainer, then
            /// an Editor, or null otherwise.
            /// </summary>
            public virtual object RootControl
            {
                get
                {
                    EntityDiagram diagram = _controlPainter == null || _controlPainter.Control == null
                                                ? null
                                                : _controlPainter.Control as EntityDiagram;
                    if (diagram != null
                        && diagram.Parent is System.Windows.Forms.Panel
                        && diagram.Parent.Parent is System.Windows.Forms.Panel
                        && diagram.Parent.Parent.Parent is System.Windows.Forms.SplitContainer
                        && diagram.Parent.Parent.Parent.Parent is Editor)
                    {
                        return diagram.Parent.Parent.Parent.Parent;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Icon and font are shared from the parent list, so changing the list type changes
            /// every row's icon. Both are null without a parent.
            /// </summary>
            internal Image _image
            {
                get { return Parent == null ? null : Parent.ListItemImage; }
            }

            internal IList<RelationBase> _relationsList
            {
                get { return _relations; }
            }

            internal Font _font
            {
                get { return Parent == null ? null : Parent.TextFont; }
            }

            internal bool HasLeftConnector
            {
                get { return _leftConnectorCount > 0; }
            }

            internal bool HasRightConnector
            {
                get { return _rightConnectorCount > 0; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Counts one more relation on the left. Only the step from 0 to 1 rebuilds the region;
            /// later adds just count.
            /// </summary>
            public void AddLeftConnector()
            {
                if (_leftConnectorCount <= 0)
                {
                    _leftConnectorCount++;
                    InitRegion();
                }
                else
                    _leftConnectorCount++;
            }

            public void AddRightConnector()
            {
                if (_rightConnectorCount <= 0)
                {
                    _rightConnectorCount++;
                    InitRegion();
                }
                else
                    _rightConnectorCount++;
            }

            /// <summary>
            /// Moves one use from the right side to the left. Example: right 1 and left 0 become
            /// right 0 and left 1, and the region is rebuilt once. If the right count is already 0,
            /// this acts like AddLeftConnector.
            /// </summary>
            public void ChangeToLeftConnector()
            {
                bool refresh = false;

                if (_rightConnectorCount > 0)
                {
                    _rightConnectorCount--;
                    if (_rightConnectorCount <= 0)
                        refresh = true;
                }

                if (_leftConnectorCount <= 0)
                {
                    _leftConnectorCount++;
                    refresh = true;
                }
                else
                {
                    _leftConnectorCount++;
                }

                if (refresh)
                    InitRegion();
            }

            /// <summary>
            /// Mirror of ChangeToLeftConnector: moves one use from the left side to the right.
            /// </summary>
            public void ChangeToRightConnector()
            {
                bool refresh = false;

                if (_leftConnectorCount > 0)
                {
                    _leftConnectorCount--;

                    if (_leftConnectorCount <= 0)
                        refresh = true;
                }

                if (_rightConnectorCount <= 0)
                {
                    _rightConnectorCount++;
                    refresh = true;
                }
                else
                {
                    _rightConnectorCount++;
                }

                if (refresh)
                    InitRegion();
            }

            /// <summary>
            /// Never drops below zero. The region is rebuilt when the last left use goes.
            /// </summary>
            public void RemoveLeftConnector()
            {
                if (_leftConnectorCount > 0)
                {
                    _leftConnectorCount--;

                    if (_leftConnectorCount <= 0)
                        InitRegion();
                }
            }

            public void RemoveRightConnector()
            {
                if (_rightConnectorCount > 0)
                {
                    _rightConnectorCount--;

                    if (_rightConnectorCount <= 0)
                        InitRegion();
                }
            }

            /// <summary>
            /// Creates a ClassReference from this row to the named entity and stores it. It is
            /// added to the descriptor's relation list and registered with the diagram, each only
            /// when reachable.
            /// </summary>
            public void AddClassReference(string entity)
            {
                RelationBase r = new ClassReference(this, entity);
                _relations.Add(r);
                if (EntityDescriptor != null)
                {
                    EntityDescriptor.RelationListAssociated.Add(r);
                }
                if (EntityDiagram != null)
                {
                    EntityDiagram.Register(r);
                }
            }

            /// <summary>
            /// Same as AddClassReference, but with a ColumnRelation to a column of the named
            /// entity.
            /// </summary>
            public void AddRelation(string entity, string column)
            {
                RelationBase r = new ColumnRelation(this, entity, column);
                _relations.Add(r);
                if (EntityDescriptor != null)
                {
                    EntityDescriptor.RelationListAssociated.Add(r);
                }
                if (EntityDiagram != null)
                {
                    EntityDiagram.Register(r);
                }
            }

            /// <summary>
            /// Ignored while selected, because the selected colors are in use then. The next
            /// deselect reads the parent's current BackColor anyway.
            /// </summary>
            public void BackColorChanged(Color c)
            {
                if (!_isSelected)
                    _backBrush.Color = c;
            }

            /// <summary>
            /// Empties only this row's list. The descriptor's list and the diagram registry are not
            /// touched here.
            /// </summary>
            public void ClearRelations()
            {
                if (_relations != null)
                    _relations.Clear();
            }

            /// <summary>
            /// Returns true only when r was in this row's list; it is then also unregistered from
            /// the diagram and dropped from the descriptor's list. A null or unknown relation
            /// returns false and changes nothing.
            /// </summary>
            public bool RemoveRelation(RelationBase r)
            {
                if (r != null
                    && _relations != null
                    && _relations.Remove(r))
                {
                    if (EntityDiagram != null)
                        EntityDiagram.UnRegister(r);

                    if (EntityDescriptor != null)
                    {
                        EntityDescriptor.RelationListAssociated.Remove(r);
                    }
                    return true;
                }
                return false;
            }

            public void ShrinkRelation()
            {
                RelationBase r = null;
                for (int i = _relations.Count - 1; i > 0; i--)
                {
                    r = _relations[i];
                    if (EntityDiagram != null)
                        EntityDiagram.UnRegister(r);

                    if (EntityDescriptor != null)
                    {
                        EntityDescriptor.RelationListAssociated.Remove(r);
                    }
                }
            }

            /// <summary>
            /// Applied only when the row is selected and its root container has focus, which is
            /// when this color is shown.
            /// </summary>
            public void SelectedBackColorInFocusChanged(Color c)
            {
                if (_isSelected && _isRootContainerInFocus)
                    _backBrush.Color = c;
            }

            public void SelectedBackColorLostFocusChanged(Color c)
            {
                if (_isSelected && !_isRootContainerInFocus)
                    _backBrush.Color = c;
            }

            public void SelectedTextColorChanged(Color c)
            {
                if (_isSelected)
                    _textBrush.Color = c;
            }

            public void TextColorChanged(Color c)
            {
                if (!_isSelected)
                    _textBrush.Color = c;
            }

            /// <summary>
            /// Moves the connectors, region, icon box and text box with the row, then raises
            /// LocationChanged.
            /// </summary>
            protected override void OnLocationChanged(LocationChangedArgs e)
            {
                InitConnectorLocation();
                InitRegion();
                InitializeRectangle();
                InitializeRectangleF();
                InitializeRectangleFSize();

                if (LocationChanged != null)
                    LocationChanged(this, e);
            }

            /// <summary>
            /// Only selects; clicking a selected row again does not deselect it.
            /// </summary>
            protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left && !_isSelected)
                {
                    Selected = true;
                }
            }

            /// <summary>
            /// Connectors are drawn in the top layer, apart from the row body drawn in OnPaint.
            /// </summary>
            protected override void OnPaintTop(Graphics g)
            {
                if (!Visible)
                    return;

                DrawConnector(g);
            }

            /// <summary>
            /// Draws the background, then the icon, then the text.
            /// </summary>
            protected override void OnPaint(Graphics g)
            {
                if (!Visible)
                    return;

                g.FillRectangle(_backBrush, _clientRectangle);
                DrawListItemImage(g);
                DrawText(g);
            }

            /// <summary>
            /// An empty override, so rows draw nothing in the clear pass.
            /// </summary>
            protected override void OnPaintClear(Graphics g, Color c)
            {
            }

            /// <summary>
            /// Size changes move the right connector and resize the text box. The icon box keeps
            /// its place.
            /// </summary>
            protected override void OnSizeChanged(SizeChangedArgs e)
            {
                InitConnectorLocation();
                InitRegion();
                InitializeRectangleFSize();

                if (SizeChanged != null)
                    SizeChanged(this, e);
            }

            protected override void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        if (_imageRightMainPlugIn != null)
                            _imageRightMainPlugIn.Dispose();

                        if (_imageLeftMainPlugIn != null)
                            _imageLeftMainPlugIn.Dispose();

                        if (_imageRightPlugIn != null)
                            _imageRightPlugIn.Dispose();

                        if (_imageLeftPlugIn != null)
                            _imageLeftPlugIn.Dispose();

                        if (_imageRightForeignPlugIn != null)
                            _imageRightForeignPlugIn.Dispose();

                        if (_imageLeftForeignPlugIn != null)
                            _imageLeftForeignPlugIn.Dispose();

                        if (_textBrush != null)
                            _textBrush.Dispose();

                        if (_backBrush != null)
                            _backBrush.Dispose();

                        if (_regionGraphicsPath != null)
                            _regionGraphicsPath.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }

            /// <summary>
            /// Reads BackColor and TextColor from Parent, so the row must be created with a ListBox
            /// parent. Both connector boxes are fixed at 16 by 9. InitializeLayout runs last
            /// because it reads the parent's icon size.
            /// </summary>
            protected override void InitializeComponents()
            {
                _clientRectangle = new Rectangle(0, 0, 100, 20);
                _rectangle = new Rectangle();
                _rectangleF = new RectangleF();
                _leftPlugInConnPoint = new Point();
                _rightPlugInConnPoint = new Point();
                _rectangleForLeftPlugIn = new Rectangle(0, 0, 16, 9);
                _rectangleForRightPlugIn = new Rectangle(0, 0, 16, 9);
                _backBrush = new SolidBrush(Parent.BackColor);
                _textBrush = new SolidBrush(Parent.TextColor);
                _imageLeftForeignPlugIn = Resources.Col_Infinity_Left;
                _imageRightForeignPlugIn = Resources.Col_Infinity_Right;
                _imageLeftPlugIn = Resources.Class_Ref_Left;
                _imageRightPlugIn = Resources.Class_Ref_Right;
                _imageLeftMainPlugIn = Resources.Col_Key_Left;
                _imageRightMainPlugIn = Resources.Col_Key_Right;
                _relations = new List<RelationBase>();
                InitializeLayout();

                base.InitializeComponents();
            }

            /// <summary>
            /// Like the list's InitRegion, this rebuilds only while the width is positive, and
            /// frees the old path and region first.
            /// </summary>
            protected override void InitRegion()
            {
                if (Width > 0)
                {
                    if (_regionGraphicsPath != null)
                        _regionGraphicsPath.Dispose();

                    if (_region != null)
                        _region.Dispose();

                    _regionGraphicsPath = new GraphicsPath();
                    _regionGraphicsPath.StartFigure();
                    _regionGraphicsPath.AddRectangle(_clientRectangle);
                    _regionGraphicsPath.CloseFigure();
                    _region = new Region(_regionGraphicsPath);
                }
            }

            /// <summary>
            /// Goes one level further up than the header: list, accordion, group, and then the
            /// EntityDescriptor, if that is what sits above.
            /// </summary>
            public override void Invalidate()
            {
                if (Parent != null
                    && Parent.Parent != null
                    && Parent.Parent.Parent != null
                    && Parent.Parent.Parent.Parent is EntityDescriptor)
                {
                    Parent.Parent.Parent.Parent.Invalidate();
                }
                else
                {
                    base.Invalidate();
                }
            }

            /// <summary>
            /// Hiding the list, as collapsing does, hides every row even when the row's own flag is
            /// set.
            /// </summary>
            protected override bool GetVisible()
            {
                if (Parent != null)
                {
                    return Parent.Visible && _visible;
                }
                return base.GetVisible();
            }

            /// <summary>
            /// Focus only changes the selected background, so the text brush is left alone.
            /// </summary>
            private void SetRootContainerInFocus(bool value)
            {
                if (_isRootContainerInFocus != value)
                {
                    _isRootContainerInFocus = value;

                    InitializeBackBrush();
                    Invalidate();
                }
            }

            /// <summary>
            /// Only stores the value. The new images appear at the next paint.
            /// </summary>
            private void ChangeConnectorType(ConnectorType value)
            {
                if (_connectorType != value)
                {
                    _connectorType = value;
                }
            }

            /// <summary>
            /// The text is worked out once per change of data object, so later changes inside that
            /// object do not update it.
            /// </summary>
            protected virtual void SetDataItem(object value)
            {
                if (_dataItem != value)
                {
                    _dataItem = value;
                    _text = GetDataText();
                }
            }

            /// <summary>
            /// Same steps as Header.SetSelected: registers with the Editor's SelectedControlManager
            /// on select, then recolors the background and text and requests a repaint.
            /// </summary>
            private void SetSelected(bool value)
            {
                if (_isSelected != value)
                {
                    if (value && RootControl is Editor)
                    {
                        ((Editor)RootControl).SelectedControlManager.SelectedControl = this;
                    }
                    _isSelected = value;

                    InitializeBackBrush();
                    InitializeTextBrush();
                    Invalidate();
                }
            }

            /// <summary>
            /// KeyColumn draws the Col_Key images, ForeignColumn the Col_Infinity images, and any
            /// other type the Class_Ref images. Each side is drawn only while its count is
            /// positive, and both sides use the same type.
            /// </summary>
            protected virtual void DrawConnector(Graphics g)
            {
                if (HasLeftConnector)
                {
                    if (_connectorType == ConnectorType.KeyColumn)
                    {
                        g.DrawImage(_imageLeftMainPlugIn, _rectangleForLeftPlugIn);
                    }
                    else if (_connectorType == ConnectorType.ForeignColumn)
                    {
                        g.DrawImage(_imageLeftForeignPlugIn, _rectangleForLeftPlugIn);
                    }
                    else
                    {
                        g.DrawImage(_imageLeftPlugIn, _rectangleForLeftPlugIn);
                    }
                }

                if (HasRightConnector)
                {
                    if (_connectorType == ConnectorType.KeyColumn)
                    {
                        g.DrawImage(_imageRightMainPlugIn, _rectangleForRightPlugIn);
                    }
                    else if (_connectorType == ConnectorType.ForeignColumn)
                    {
                        g.DrawImage(_imageRightForeignPlugIn, _rectangleForRightPlugIn);
                    }
                    else
                    {
                        g.DrawImage(_imageRightPlugIn, _rectangleForRightPlugIn);
                    }
                }
            }

            protected virtual void DrawListItemImage(Graphics g)
            {
                g.DrawImage(_image, _rectangle);
            }

            protected virtual void DrawText(Graphics g)
            {
                g.DrawString(_text, _font, _textBrush, _rectangleF, DrawingResources.StringFormats.LeftAligned);
            }

            /// <summary>
            /// Uses the member named by a DefaultPropertyAttribute on the data type. Example: a
            /// property holding "Orders" gives Orders, and an int 5 gives "5". If that member is
            /// neither a field nor a property, or its value is null, the text is null. With no
            /// attribute or no such instance member, ToString is used, and no data at all gives an
            /// empty string.
            /// </summary>
            protected virtual string GetDataText()
            {
                if (_dataItem != null)
                {
                    Type t = _dataItem.GetType();
                    DefaultPropertyAttribute dp = Attribute.GetCustomAttribute(t, typeof(DefaultPropertyAttribute)) as DefaultPropertyAttribute;
                    if (dp != null && !string.IsNullOrEmpty(dp.Name))
                    {
                        // Searches public and non-public instance members only, and uses the first
                        // match.
                        System.Reflection.MemberInfo[] members = t.GetMember(dp.Name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        object o = null;

                        if (members != null && members.Length > 0)
                        {
                            if (members[0] is System.Reflection.FieldInfo)
                            {
                                o = ((System.Reflection.FieldInfo)members[0]).GetValue(_dataItem);
                            }
                            else if (members[0] is System.Reflection.PropertyInfo)
                            {
                                o = ((System.Reflection.PropertyInfo)members[0]).GetValue(_dataItem, null);
                            }

                            if (o != null && !(o is string))
                                return o.ToString();
                            else
                                return o as string;
                        }
                    }
                    return _dataItem.ToString();
                }
                else
                    return string.Empty;
            }

            /// <summary>
            /// Same choice as Header.InitializeBackBrush, but the colors come from the parent list,
            /// so Parent must be set.
            /// </summary>
            private void InitializeBackBrush()
            {
                if (_backBrush == null)
                {
                    if (_isSelected)
                    {
                        if (_isRootContainerInFocus)
                            _backBrush = new SolidBrush(Parent.SelectedBackColorInFocus);
                        else
                            _backBrush = new SolidBrush(Parent.SelectedBackColorLostFocus);
                    }
                    else
                    {
                        _backBrush = new SolidBrush(Parent.BackColor);
                    }
                }
                else
                {
                    if (_isSelected)
                    {
                        if (_isRootContainerInFocus)
                            _backBrush.Color = Parent.SelectedBackColorInFocus;
                        else
                            _backBrush.Color = Parent.SelectedBackColorLostFocus;
                    }
                    else
                    {
                        _backBrush.Color = Parent.BackColor;
                    }
                }
            }

            /// <summary>
            /// Both connector boxes start 4 pixels below the row top, and the line points sit 4
            /// pixels further down. Example: Left 50, Y 100 and Right 150 give a left box at (42,
            /// 104) with its point at (42, 108), and a right box at (141, 104) with its point at
            /// (156, 108), since the box is 16 wide.
            /// </summary>
            private void InitConnectorLocation()
            {
                int parentTop = Y + 4;
                int parentBottom = parentTop + 4;
                _rectangleForLeftPlugIn.X = Left - 8;
                _rectangleForLeftPlugIn.Y = parentTop;
                _leftPlugInConnPoint.X = _rectangleForLeftPlugIn.X;
                _leftPlugInConnPoint.Y = parentBottom;
                _rectangleForRightPlugIn.X = Right - 9;
                _rectangleForRightPlugIn.Y = parentTop;
                _rightPlugInConnPoint.X = _rectangleForRightPlugIn.Right - 1;
                _rightPlugInConnPoint.Y = parentBottom;
            }

            /// <summary>
            /// Chooses the parent list's SelectedTextColor or TextColor, with the same
            /// create-or-recolor pattern.
            /// </summary>
            private void InitializeTextBrush()
            {
                if (_textBrush == null)
                {
                    if (_isSelected)
                    {
                        _textBrush = new SolidBrush(Parent.SelectedTextColor);
                    }
                    else
                    {
                        _textBrush = new SolidBrush(Parent.TextColor);
                    }
                }
                else
                {
                    if (_isSelected)
                    {
                        _textBrush.Color = Parent.SelectedTextColor;
                    }
                    else
                    {
                        _textBrush.Color = Parent.TextColor;
                    }
                }
            }

            /// <summary>
            /// Sets the connector boxes, icon box and text box from the row's current bounds and
            /// the parent's icon size.
            /// </summary>
            private void InitializeLayout()
            {
                InitConnectorLocation();
                InitializeRectangle();
                InitializeRectangleSize();
                InitializeRectangleF();
                InitializeRectangleFSize();
            }

            /// <summary>
            /// The icon starts 18 pixels in, after the left connector area, and 1 pixel down.
            /// </summary>
            private void InitializeRectangle()
            {
                _rectangle.X = Left + 18;
                _rectangle.Y = Top + 1;
            }

            private void InitializeRectangleSize()
            {
                _rectangle.Height = _image.Height;
                _rectangle.Width = _image.Width;
            }

            /// <summary>
            /// The text starts one pixel after the icon. With a 16-pixel icon, that is 35 pixels
            /// in.
            /// </summary>
            private void InitializeRectangleF()
            {
                _rectangleF.X = Left + 19 + _image.Width;
                _rectangleF.Y = Top;
            }

            /// <summary>
            /// The text width leaves room for the icon and margins, plus 9 more pixels when a right
            /// connector is shown. Example: a 100-pixel row with a 16-pixel icon gives 64, or 55
            /// with a right connector.
            /// </summary>
            private void InitializeRectangleFSize()
            {
                _rectangleF.Height = Height;
                if (HasRightConnector)
                {
                    _rectangleF.Width = Width - _image.Width - 29;
                }
                else
                {
                    _rectangleF.Width = Width - _image.Width - 20;
                }
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
