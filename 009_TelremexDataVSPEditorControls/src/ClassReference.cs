// Written from its callers (EntityAccordion.ListBoxItem.AddClassReference, EntityDiagram.Register):
// the relation from a list item to a whole entity descriptor.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// Defines a relation between a list item and the entity descriptor it refers to.
	/// </summary>
	public class ClassReference : RelationBase
	{
		/// <summary>
		/// Created in InitializeComponents, widened by InitRegion to build the hit area, and
		/// released in Dispose.
		/// </summary>
		private Pen linePen;

		public ClassReference(EntityAccordion.ListBoxItem origin, string entity)
			: base(origin, entity)
		{
		}

		/// <summary>
		/// Moves the location handlers from the old descriptor to the new one. Assigning the same
		/// descriptor again does nothing, so handlers are never attached twice.
		/// </summary>
		protected override void SetEntityDescriptor(EntityDescriptor e)
		{
			if (this._entityDescriptor != e)
			{
				if (this._entityDescriptor != null)
				{
					this._entityDescriptor.LocationChanged -= this.Destination_Changed;
					this._entityDescriptor.EntityLocationChanged -= this.Destination_Changed;
					this.SetEndingSide(ConnectorSide.None);
				}

				this._entityDescriptor = e;
				this._relationControlDestination = e;
				if (this._entityDescriptor != null)
				{
					// The line and its hit region are recomputed straight away, so the relation
					// points at the new destination before it first moves.
					this.CalculateLineLayout();
					this.InitRegion();
					this._entityDescriptor.LocationChanged += this.Destination_Changed;
					this._entityDescriptor.EntityLocationChanged += this.Destination_Changed;
				}
			}
		}

		protected override void OnPaint(Graphics g)
		{
			if (!this.Visible) { return; }

			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.DrawLine(this.linePen, this._lineStartingPoint, this._lineEndingPoint);
		}

		/// <summary>
		/// Erases by drawing the same segment again, at the same width, in the given colour.
		/// </summary>
		protected override void OnPaintClear(Graphics g, Color c)
		{
			using (Pen pen = new Pen(c, this._lineWidth))
			{
				g.DrawLine(pen, this._lineStartingPoint, this._lineEndingPoint);
			}
		}

		/// <summary>
		/// Origin, destination name and descriptor are all taken from b, not from this instance.
		/// </summary>
		protected override RelationBase Clone(RelationBase b)
		{
			ClassReference b2 = new ClassReference(b.Origin, b.EntityDestinationName);
			b2.EntityDescriptor = b.EntityDescriptor;
			return b2;
		}

		protected override void Dispose(bool disposing)
		{
			if (this._disposed) { return; }
			if (disposing && this.linePen != null) { this.linePen.Dispose(); }
			base.Dispose(disposing);
		}

		protected override void InitializeComponents()
		{
			this._clientRectangle = new Rectangle();
			this.linePen = new Pen(DrawingResources.Colors.ShadowDark, this._lineWidth);
			// Marks the origin list item's connector as a class reference.
			this.Origin.ConnectorType = ConnectorType.ClassReference;
			base.InitializeComponents();
		}

		protected override void InitRegion()
		{
			// No region is built until the pen exists, or while both end points coincide. In those
			// cases any previous region is kept as it is.
			if (this.linePen == null || Renderers.Distance(this._lineStartingPoint, this._lineEndingPoint) <= 0)
			{
				return;
			}
			using (GraphicsPath lineArea = new GraphicsPath())
			{
				lineArea.AddLine(this._lineStartingPoint, this._lineEndingPoint);
				// Widen turns the zero-width segment into an outline as wide as the pen, so the
				// region covers the drawn line.
				lineArea.Widen(this.linePen);
				if (this._region != null)
				{
					this._region.Dispose();
				}
				this._region = new Region(lineArea);
			}
		}

		/// <summary>
		/// Handles both LocationChanged and EntityLocationChanged of the destination.
		/// </summary>
		private void Destination_Changed(object sender, LocationChangedArgs e)
		{
			this.CalculateLineLayout();
			this.InitRegion();
		}
	}
}
