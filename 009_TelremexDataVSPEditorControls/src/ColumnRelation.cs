using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using static Telremex.Data.VSPEditor.Controls.EntityAccordion;

namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// Defines a relation between a column within a dataset and a column within its DAL entity descriptor.
	/// </summary>
	public class ColumnRelation : RelationBase
	{
		#region CONSTRUCTOR(S)
		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnRelation"/> class.
		/// </summary>
		public ColumnRelation(ListBoxItem origin, string entity, string column)
			: base(origin, entity)
		{
			this.keyColumn = column;
		}
		#endregion

		#region PUBLIC PROPERTIES
		/// <summary>
		/// Gets the key column name.
		/// </summary>
		public string KeyColumn
		{
			get { return this.keyColumn; }
		}
		#endregion

		#region INTERNAL STATIC FIELDS
		internal const string COLUMNS_TEXT = "Columns";
		#endregion

		#region PRIVATE READ-ONLY FIELDS
		private string keyColumn = string.Empty;
		#endregion

		#region PRIVATE FIELDS
		private ListBoxItem relationControlDestination;
		private Color lineColorActive = Color.Red;
		private Color lineColorInactive = DrawingResources.Colors.ShadowDark;
		private GraphicsPath lineArea;
		private LinearGradientBrush lineHighlight;
		private SolidBrush lineClearBrush;
		private Pen linePen;
		#endregion

		#region PROTECTED METHODS
		/// <summary>
		/// Sets the entity descriptor.
		/// </summary>
		/// <param name="e">The entity descriptor.</param>
		protected override void SetEntityDescriptor(EntityDescriptor e)
		{
			// Assigning the same descriptor again is a no-op, which keeps the destination handlers
			// from being attached twice.
			if (this._entityDescriptor != e)
			{
				// Handlers on the previous destination are detached first so a column item the
				// relation no longer points to cannot trigger a relayout.
				if (this.relationControlDestination != null)
				{
					this.relationControlDestination.SizeChanged -= new EventHandler<SizeChangedArgs>(this.Destination_SizeChanged);
					this.relationControlDestination.LocationChanged -= new EventHandler<LocationChangedArgs>(this.Destination_LocationChanged);
					this.SetEndingSide(ConnectorSide.None);
				}

				this._entityDescriptor = e;
				if (this._entityDescriptor != null)
				{
					this.relationControlDestination = this._entityDescriptor.GetRelationOnLocation(COLUMNS_TEXT, this.keyColumn);
					if (this.relationControlDestination != null)
					{
						this.relationControlDestination.ConnectorType = ConnectorType.KeyColumn;
						this._relationControlDestination = this.relationControlDestination;
						// The layout has to be computed before the highlight and pen are created,
						// because both are sized from the line end points and width.
						this.CalculateLineLayout();
						this.relationControlDestination.LocationChanged += new EventHandler<LocationChangedArgs>(this.Destination_LocationChanged);
						this.relationControlDestination.SizeChanged += new EventHandler<SizeChangedArgs>(this.Destination_SizeChanged);
					}
					// The highlight stays null when the line slope is not positive, and
					// InitializePen then returns without creating a pen.
					if (this.lineHighlight == null)
					{
						this.CalculateLineHighlightArea();
					}
					if (this.linePen == null)
					{
						this.InitializePen();
					}
				}
			}
		}

		/// <summary>
		/// Gets the ending connector status.
		/// </summary>
		protected override bool GetEndingStatus()
		{
			// Only valid once a destination has been found; it is read without a null check.
			return base.GetEndingStatus() && this.relationControlDestination.Visible;
		}

		/// <summary>
		/// Raises the <see cref="E:Paint"/> event.
		/// </summary>
		/// <param name="g">The graphics information.</param>
		protected override void OnPaint(Graphics g)
		{
			if (!this.Visible || this.linePen == null || this.lineHighlight == null) { return; }

			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			// OnPaintClear swaps the pen's brush to the clear brush, so the gradient has to be put
			// back before every draw.
			this.linePen.Brush = this.lineHighlight;
			g.DrawLine(this.linePen, this._lineStartingPoint, this._lineEndingPoint);
		}

		/// <summary>
		/// Raises the <see cref="OnPaintClear"/> event.
		/// </summary>
		/// <param name="g">The graphics object on which the control is to be drawn.</param>
		/// <param name="c">The transparent color reference.</param>
		protected override void OnPaintClear(Graphics g, Color c)
		{
			// The erase pass reuses the same pen, width and end points as OnPaint, so it covers
			// exactly the pixels the line was drawn on, in the transparent color passed in.
			if (this.linePen == null) { return; }
			this.lineClearBrush.Color = c;
			this.linePen.Brush = this.lineClearBrush;
			g.DrawLine(this.linePen, this._lineStartingPoint, this._lineEndingPoint);
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		protected override RelationBase Clone(RelationBase b)
		{
			ColumnRelation b1 = b as ColumnRelation;
			// The copy is built from the same origin, entity name and key column, then given the
			// same descriptor so it finds the same destination item and subscribes to its events
			// itself.
			ColumnRelation b2 = new ColumnRelation(b1.Origin, b1.EntityDestinationName, b1.KeyColumn);
			b2.EntityDescriptor = b1.EntityDescriptor;
			return b2;
		}

		/// <summary>
		/// Frees, releases, or resets unmanaged resources.
		/// </summary>
		/// <param name="disposing">A value indicating whether the unmanaged resources are to be released.</param>
		protected override void Dispose(bool disposing)
		{
			if (this._disposed) { return; }
			if (disposing)
			{
				if (this.lineClearBrush != null) { this.lineClearBrush.Dispose(); }
				if (this.lineHighlight != null) { this.lineHighlight.Dispose(); }
				if (this.linePen != null) { this.linePen.Dispose(); }
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes internal controls and default values.
		/// </summary>
		protected override void InitializeComponents()
		{
			this._clientRectangle = new Rectangle();
			this.lineClearBrush = new SolidBrush(Color.Black);
			// Marks the origin item as the foreign side of the relation; the destination is marked
			// as a key column when the descriptor is set.
			this.Origin.ConnectorType = ConnectorType.ForeignColumn;
			base.InitializeComponents();
		}

		/// <summary>
		/// Initializes transparency settings for this class.
		/// </summary>
		protected override void InitRegion()
		{
			double lineAngle = Renderers.Distance(this._lineStartingPoint, this._lineEndingPoint);

			// The region is only rebuilt for a positive slope and a positive width; otherwise the
			// previous region stays in place, so hit-testing keeps using the last valid line
			// shape.
			if (lineAngle > 0 && this._lineWidth > 0)
			{
				if (this.linePen == null)
				{
					this.linePen = new Pen(this.lineColorInactive, this._lineWidth);
				}

				if (this.lineArea != null)
				{
					this.lineArea.Dispose();
				}

				this.lineArea = new GraphicsPath();
				this.lineArea.StartFigure();
				this.lineArea.AddLine(this._lineStartingPoint, this._lineEndingPoint);
				// Widen turns the zero-width line into an outline as thick as the pen, giving the
				// clickable area the same width as the drawn line.
				this.lineArea.Widen(this.linePen);
				this.lineArea.CloseFigure();
				this._region = new Region(this.lineArea);
			}
		}

		/// <summary>
		/// Called when the origin location changes.
		/// </summary>
		protected override void OriginLocationChanged(object sender, LocationChangedArgs e)
		{
			// Same sequence as the destination handlers: end points first, then the brush, pen and
			// region that depend on them.
			this.CalculateLineLayout();
			this.CalculateLineHighlightArea();
			if (this.linePen == null) { this.InitializePen(); }
			this.InitRegion();
		}
		/// <summary>
		/// Called when the origin's size changes.
		/// </summary>
		protected override void OriginSizeChanged(object sender, SizeChangedArgs e)
		{
			this.CalculateLineLayout();
			this.CalculateLineHighlightArea();
			if (this.linePen == null) { this.InitializePen(); }
			this.InitRegion();
		}
		#endregion

		#region PRIVATE METHODS
		/// <summary>
		/// Called when a destination control is resized.
		/// </summary>
		private void Destination_SizeChanged(object sender, SizeChangedArgs e)
		{
			this.CalculateLineLayout();
			this.CalculateLineHighlightArea();
			if (this.linePen == null) { this.InitializePen(); }
			this.InitRegion();
		}

		/// <summary>
		/// Called when a destination control is moved.
		/// </summary>
		private void Destination_LocationChanged(object sender, LocationChangedArgs e)
		{
			this.CalculateLineLayout();
			this.CalculateLineHighlightArea();
			if (this.linePen == null) { this.InitializePen(); }
			this.InitRegion();
		}
		/// <summary>
		/// Calculates the highlight area for the line.
		/// </summary>
		private void CalculateLineHighlightArea()
		{
			double lineAngle = Renderers.Distance(this._lineStartingPoint, this._lineEndingPoint);
			if (lineAngle > 0)
			{
				PointF loc1, loc2;
				// The gradient runs across the line at 90 degrees over the line width, so the
				// color shades from inactive to active between its two edges.
				Renderers.Project(this._lineStartingPoint, this._lineEndingPoint, 90, this._lineWidth, out loc1, out loc2);
				// Each recalculation replaces the brush; the old one is disposed here because the
				// brush owns a GDI+ handle.
				if (this.lineHighlight != null)
				{
					this.lineHighlight.Dispose();
				}
				this.lineHighlight = new LinearGradientBrush(loc1, loc2, this.lineColorInactive, this.lineColorActive);
			}
		}
		/// <summary>
		/// Initializes the default pen properties.
		/// </summary>
		private void InitializePen()
		{
			// A pen built without the gradient would paint nothing useful, so creation waits until
			// the highlight exists.
			if (this.lineHighlight == null) { return; }

			if (this.linePen == null)
			{
				this.linePen = new Pen(this.lineHighlight, this._lineWidth);
			}
			else
			{
				this.linePen.Brush = this.lineHighlight;
			}

			// override the pen properties
			this.linePen.Alignment = PenAlignment.Center;
		}
		#endregion
	}
}
