/*
 * Models one entity box on a diagram: it keeps its geometry, its drawing pens and brushes, its
 * header, accordion group and footer, its associated relations, and counts of plug-in connectors
 * on its left and right sides. Position and size are read from _clientRectangle and changed only
 * through SetX, SetY, SetWidth and SetHeight. The connector methods adjust the per-side counts and
 * call InitRegion only when a side's count moves between zero and non-zero. The host diagram is
 * the IControlPainter held in _controlPainter, and properties such as ReadOnly and
 * ContextMenuStrip depend on whether that painter is an EntityDiagram.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    public partial class EntityDescriptor : VirtualControlBase, ISelectedControl, IRelationControl
    {
        #region Default values definitions.
        /// <summary>
        /// Width of control under normal state.
        /// </summary>
        internal const int DEFAULT_WIDTH = 100;
        /// <summary>
        /// Height of control under normal state.
        /// </summary>
        internal const int DEFAULT_HEIGHT = 118;
        #endregion

        /// <summary>
        /// Number of relation connectors plugged into each side; CanAddLeftConnPoints and
        /// CanAddRightConnPoints report whether the count is above zero.
        /// </summary>
        private int leftPlugInConnectors;
        private int rightPlugInConnectors;
        private bool isSelected;
        /// <summary>
        /// Backing state for Collapse; it is only read here and is changed through SetCollapse.
        /// </summary>
        private bool isCollapsed;
        private Point leftConnectorPoint;
        private Point rightConnectorPoint;
        /// <summary>
        /// Points exposed through LeftPlugInConnPoint and RightPlugInConnPoint for the
        /// IRelationControl contract.
        /// </summary>
        private Point leftPlugInConnPoint;
        private Point rightPlugInConnPoint;
        private Rectangle leftConnectorRectangle;
        private Rectangle rightConnectorRectangle;
        private Rectangle leftBorderRectangle;
        private Rectangle rightBorderRectangle;
        private Rectangle topBorderRectangle;
        private Rectangle bottomBorderRectangle;
        private Rectangle resizeGripRectangle;
        private Rectangle shadowRectangle;
        private System.Drawing.Drawing2D.GraphicsPath outlinePath;
        /// <summary>
        /// normalRegionPath is the one returned by RegionGraphicsPath; selectedRegionPath is not
        /// exposed by any property.
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath normalRegionPath;
        private System.Drawing.Drawing2D.GraphicsPath selectedRegionPath;
        private Pen borderPen;
        private Pen linePen;
        private Pen dividerPen;
        private System.Drawing.Drawing2D.LinearGradientBrush headerBrush;
        private System.Drawing.Drawing2D.LinearGradientBrush bodyBrush;
        private SolidBrush regionBrush;
        private SolidBrush innerBrush;
        private Image collapseImage;
        private Image expandImage;
        /// <summary>
        /// header supplies the title used by Name and HeaderTitle, and accordionGroup backs the
        /// Accordions list.
        /// </summary>
        private Header header;
        internal EntityAccordionGroup accordionGroup;
        private Footer footer;
        /// <summary>
        /// Exposed internally through RelationListAssociated.
        /// </summary>
        private List<RelationBase> relationListAssociated;
        private ContextMenuStrip menuStrip;

        /// <summary>
        /// Raised when user dragged the entity to a new location.
        /// </summary>
        public event EventHandler<LocationChangedArgs> EntityLocationChanged;
        /// <summary>
        /// Raised when the location is changed.
        /// </summary>
        public event EventHandler<LocationChangedArgs> LocationChanged;
        /// <summary>
        /// Raised when the user user has extended one of the borders of the entity.
        /// </summary>
        public event EventHandler<SizeChangedArgs> EntitySizeChanged;

        #region Special list for the use of automatic accordion control management, do not use this directly for other purpose.
        /// <summary>
        /// Returns the list of accordions.
        /// </summary>
        /// <remarks>
        /// For private use only. Either read only in normal cases.
        /// </remarks>
        public System.Collections.Generic.IList<EntityAccordion> Accordions
        {
            // Reads through accordionGroup, so accessing this before accordionGroup is assigned
            // throws a NullReferenceException.
            get { return this.accordionGroup.Accordions; }
        }
        #endregion




        #region Border properties

        /// <summary>
        /// Gets or sets the color of edges of this entity.
        /// </summary>
        public Color BorderColor
        {
            get { return this.borderColor; }
            // The setter goes through SetBorderColor instead of writing borderColor directly.
            set { SetBorderColor(value); }
        }

        public virtual object DataItem { get { return this.dataItem; }
            set {
                // For object operands == compares references, so the check only skips an
                // assignment of the same instance.
                if (this.dataItem != value)
                    this.dataItem = value;
            }
        }

        private object dataItem = null;

        /// <summary>
        /// Gets or sets the context menu strip of this entity.
        /// </summary>
        public virtual ContextMenuStrip ContextMenuStrip
        {
            get { return this.menuStrip; }
            set
            {
                // If the diagram is currently showing this entity's old menu, it is cleared and
                // replaced by the new one. For example, if the diagram shows menu A, setting B
                // makes it show B, and setting null leaves it with none. A menu the diagram got
                // from elsewhere is left untouched.
                if (this.menuStrip != value)
                {
                    bool shouldDirUpdate = false;
                    if (this.menuStrip != null && EntityDiagram != null && EntityDiagram.ContextMenuStrip == this.menuStrip)
                    {
                        EntityDiagram.ContextMenuStrip = null;
                        shouldDirUpdate = true;
                    }
                    this.menuStrip = value;
                    if (this.menuStrip != null)
                        if (shouldDirUpdate && EntityDiagram != null)
                            EntityDiagram.ContextMenuStrip = this.menuStrip;
                }
            }
        }
        #endregion

        #region Gets or sets the expanding state of this entity.
        /// <summary>
        /// Gets or sets the expanding state of this entity.
        /// </summary>
        public bool Collapse
        {
            get { return this.isCollapsed; }
            // Changes go through SetCollapse rather than assigning isCollapsed directly.
            set { SetCollapse(value); }
        }
        #endregion

        /// <summary>
        /// The control's cursor.
        /// </summary>
        public Cursor Cursor { get { return ControlPainter.Control.Cursor; } set { ControlPainter.Control.Cursor = value; } }
        /// <summary>
        /// The EntityDiagram control that contains this entity.
        /// </summary>
        public EntityDiagram EntityDiagram { get { return this._controlPainter as EntityDiagram; } set { SetControlPainter(value); } }
        /// <summary>
        /// The rectangle that contains the control in the EntityDiagram.
        /// </summary>
        public Rectangle EntityRectangle { get { return new Rectangle(Left, Top, Width, Height); } }

        #region ISelectedControl Member

        /// <summary>
        /// Setting a new name also copies it into the header title, but only while that title is
        /// null or empty, so a title set through HeaderTitle is kept. For example, with title ""
        /// setting Name to "Order" makes the title "Order", and a later Name "Item" leaves it as
        /// "Order".
        /// </summary>
        public string Name
        {
            get { return this.displayName; }
            set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;
                    if (string.IsNullOrEmpty(this.header.Title))
                        this.header.Title = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the title of the header.
        /// </summary>
        public string HeaderTitle
        {
            get { return this.header.Title; }
            set { this.header.Title = value; }
        }

        /// <summary>
        /// An entity whose painter is not an EntityDiagram counts as read-only, because the as-cast
        /// in EntityDiagram yields null.
        /// </summary>
        public bool ReadOnly { get { return EntityDiagram == null || EntityDiagram.ReadOnly; } }
        #endregion

        #region IRelationControl Member

        public System.Drawing.Drawing2D.GraphicsPath RegionGraphicsPath
        {
            // Returns the normal outline even while the entity is selected.
            get { return this.normalRegionPath; }
        }

        public Point LeftPlugInConnPoint
        {
            get { return this.leftPlugInConnPoint; }
        }

        public Point RightPlugInConnPoint
        {
            get { return this.rightPlugInConnPoint; }
        }

        #endregion

        internal int X
        {
            // X, Y, Width and Height read _clientRectangle directly; Left equals X and Right
            // equals X + Width, as defined by Rectangle.
            get { return this._clientRectangle.X; }
            set { SetX(value); }
        }

        internal int Y
        {
            get { return this._clientRectangle.Y; }
            set { SetY(value); }
        }

        internal int Height
        {
            get { return this._clientRectangle.Height; }
            set { SetHeight(value); }
        }

        internal int Width
        {
            get { return this._clientRectangle.Width; }
            set { SetWidth(value); }
        }

        internal int Left
        {
            get { return this._clientRectangle.Left; }
        }

        internal int Right
        {
            get { return this._clientRectangle.Right; }
        }

        internal int Top
        {
            get { return this._clientRectangle.Top; }
        }

        internal int Bottom
        {
            get { return this._clientRectangle.Bottom; }
        }

        /// <summary>
        /// Both flags are true once that side has at least one connector.
        /// </summary>
        internal bool CanAddLeftConnPoints { get { return this.leftPlugInConnectors > 0; } }

        internal bool CanAddRightConnPoints { get { return this.rightPlugInConnectors > 0; } }

        internal List<RelationBase> RelationListAssociated { get { return this.relationListAssociated; } }

        /// <summary>
        /// Passes a null painter, so EntityDiagram is null and ReadOnly is true until a painter is
        /// set.
        /// </summary>
        public EntityDescriptor()
            : this(null)
        {
        }

        /// <summary>
        /// These initializers take effect before the constructor body, so InitContextMenu sees
        /// these defaults.
        /// </summary>
        private string displayName = string.Empty;
        private int minHeight = 20;
        private int minWidth = 10;
        private Color borderColor = DrawingResources.Colors.HighlightBorder;
        private Color lineColor = Color.White;
        private Color entityDividerColor = Color.FromArgb(255, 102, 102, 102);
        private Color regionColor = Color.Black;
        private Color innerColor = DrawingResources.Colors.Window;
        private bool showConnectors = true;

        public EntityDescriptor(IControlPainter p)
        {
            // The painter is stored directly rather than through SetControlPainter, which the
            // EntityDiagram setter uses.
            _controlPainter = p;
            InitContextMenu();
        }
        #region Methods
        /// <summary>
        /// The count always rises by one, but InitRegion runs only on the first connector of that
        /// side. For example, 0 to 1 calls it, while 1 to 2 does not.
        /// </summary>
        public void AddLeftConnector()
        {
            if (this.leftPlugInConnectors <= 0)
            {
                this.leftPlugInConnectors++;
                InitRegion();
            }
            else
                this.leftPlugInConnectors++;
        }

        public void AddRightConnector()
        {
            if (this.rightPlugInConnectors <= 0)
            {
                this.rightPlugInConnectors++;
                InitRegion();
            }
            else
                this.rightPlugInConnectors++;
        }

        /// <summary>
        /// Moves one connector from the right side to the left and rebuilds the region only if a
        /// side's count crosses zero. For example, right 1 and left 0 become right 0 and left 1,
        /// calling InitRegion once. Right 3 and left 2 become 2 and 3 without it. With no right
        /// connectors, only the left count grows.
        /// </summary>
        public void ChangeToLeftConnector()
        {
            bool changed = false;
            if (this.rightPlugInConnectors > 0)
            {
                this.rightPlugInConnectors--;
                if (this.rightPlugInConnectors <= 0)
                {
                    changed = true;
                }
            }
            if (this.leftPlugInConnectors <= 0)
            {
                this.leftPlugInConnectors++;
                changed = true;
            }
            else
                this.leftPlugInConnectors++;
            if (changed)
                InitRegion();
        }

        /// <summary>
        /// Mirror of ChangeToLeftConnector: moves one connector from left to right. For example,
        /// left 1 and right 2 become left 0 and right 3, and InitRegion runs because the left side
        /// dropped to zero.
        /// </summary>
        public void ChangeToRightConnector()
        {
            bool changed = false;
            if (this.leftPlugInConnectors > 0)
            {
                this.leftPlugInConnectors--;
                if (this.leftPlugInConnectors <= 0)
                {
                    changed = true;
                }
            }
            if (this.rightPlugInConnectors <= 0)
            {
                this.rightPlugInConnectors++;
                changed = true;
            }
            else
                this.rightPlugInConnectors++;
            if (changed)
                InitRegion();
        }
        #endregion
    }
}
