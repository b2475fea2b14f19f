/*
 * Builds the entity box's context menu, paints its drop shadow, removes the box from its diagram,
 * reacts to accordion height changes and computes corner, arc and shadow squares from the
 * control's bounds. Corner and arc squares sit on the body edges, and shadow squares are the same
 * squares shifted right and down by _shadowRange. ResetLayout runs every layout initializer in a
 * fixed order, ending with InitDimensions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Telremex.Data;

namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// Represent a EntityDescriptor in EntityDiagram.
	/// </summary>
	public partial class EntityDescriptor : VirtualControlBase,
		ISelectedControl, IRelationControl
	{
		/// <summary>
		/// The menu has a single Remove item, and clicking it runs RemoveClick.
		/// </summary>
		protected virtual void InitContextMenu()
		{
			ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
			ToolStripMenuItem tsmiRemove = new ToolStripMenuItem("Remove");
			tsmiRemove.Click += RemoveClick;
			contextMenuStrip.Items.Add(tsmiRemove);
			ContextMenuStrip = contextMenuStrip;
		}

		#region Shadow
		protected virtual void DrawShadow(Graphics g)
		{
			// With shadowing on, the three shadow paths are merged into one region and painted in
			// a single fill. Pen lines then outline _psLeft, leaving gaps along its right and
			// bottom edges. With shadowing off, only the right-bottom path is filled.
			if (UseShadowing)
			{
				Region shadowRegion = new Region(_rightBottomShadowBackGroundPath);
				shadowRegion.Union(_headerShadowBackGroundPath);
				shadowRegion.Union(_bottomShadowBackGroundPath);
				g.FillRegion(_shadowSolidBrush, shadowRegion);
				g.DrawLine(_shadowPen, _psLeft.X + 13, _psLeft.Bottom, _psLeft.X + 2, _psLeft.Bottom);
				g.DrawLine(_shadowPen, _psLeft.X, _psLeft.Bottom + 1, _psLeft.X, _psLeft.Y + 1);
				g.DrawLine(_shadowPen, _psLeft.X, _psLeft.Y, _psLeft.Right, _psLeft.Y);
				g.DrawLine(_shadowPen, _psLeft.Right, _psLeft.Y + 1, _psLeft.Right, _psLeft.Y + 13);
				g.DrawLine(_shadowPen, _psLeft.Right, _psLeft.Bottom - 3, _psLeft.Right, _psLeft.Bottom);
				g.DrawLine(_shadowPen, _psLeft.Right, _psLeft.Bottom, _psLeft.Right - 4, _psLeft.Bottom);
			}
			else
			{
				g.FillPath(_shadowSolidBrush, _rightBottomShadowBackGroundPath);
			}
		}
		#endregion

		protected virtual void RemoveClick(object sender, EventArgs e)
		{
			// Remove reports whether the box was in Entities. Only when it was is the control
			// repainted and detached, so a box that is not in the diagram is left as it is.
			if (EntityDiagram != null && EntityDiagram.Entities.Remove(this))
			{
				Invalidate();
				EntityDiagram = null;
			}
		}

		void largeControl_SizeChanged(object sender, SizeChangedArgs e)
		{
			// Only height changes from an accordion group count. The group is rebuilt before
			// InitDimensions, the same order ResetLayout uses.
			if (sender is EntityAccordionGroup &&
				e.HeightChanged)
			{
				InitAccordionGroup();
				InitDimensions();
				Invalidate();
			}
		}

		#region Corner rectangles
		private Rectangle GetTopLeftCornerRect(int size)
		{
			return new Rectangle(Left, Top, size, size);
		}

		private Rectangle GetTopRightCornerRect(int size)
		{
			return new Rectangle(Right - size - 1, Top, size, size);
		}

		private Rectangle GetBottomRightCornerRect(int size)
		{
			// The -1 keeps the square inside the body's right and bottom edges. For example, with
			// Right 200, Bottom 100 and size 8, the square starts at (191, 91) and ends at
			// (199, 99).
			return new Rectangle(Right - size - 1, Bottom - size - 1, size, size);
		}

		private Rectangle GetBottomLeftCornerRect(int size)
		{
			return new Rectangle(Left, Bottom - size - 1, size, size);
		}

		private Rectangle GetTopLeftArcRect(int size)
		{
			return new Rectangle(Left, Top, size, size);
		}

		/// <summary>
		/// Right arc squares start one pixel further left and are one pixel wider than the corner
		/// squares. With Right 200 and size 8, X is 190 and the width is 9, so the square still
		/// ends at 199.
		/// </summary>
		private Rectangle GetTopRightArcRect(int size)
		{
			return new Rectangle(Right - size - 2, Top, size + 1, size);
		}

		private Rectangle GetBottomRightArcRect(int size)
		{
			return new Rectangle(Right - size - 2, Bottom - size - 1, size + 1, size);
		}

		private Rectangle GetBottomLeftArcRect(int size)
		{
			return new Rectangle(Left, Bottom - size - 1, size, size);
		}

		private Rectangle GetShadowTopLeftRect(int size)
		{
			// With _shadowRange 4, Left 10, Top 20 and size 8, the square starts at (14, 24).
			return new Rectangle(Left + _shadowRange, Top + _shadowRange, size, size);
		}

		private Rectangle GetShadowTopRightRect(int size)
		{
			return new Rectangle(Right + _shadowRange - size - 1, Top + _shadowRange, size, size);
		}

		private Rectangle GetShadowBottomRightRect(int size)
		{
			// With Right 200, Bottom 100, _shadowRange 4 and size 8, the square starts at (195,
			// 95).
			return new Rectangle(Right + _shadowRange - size - 1,
				Bottom + _shadowRange - size - 1, size, size);
		}

		private Rectangle GetShadowBottomLeftRect(int size)
		{
			return new Rectangle(Left + _shadowRange, Bottom + _shadowRange - size - 1, size, size);
		}
		#endregion

		private void ResetLayout()
		{
			// Header, connectors, footer and markers are laid out first, and region and dimensions
			// come last, after every part has its place.
			InitMarkers();
			InitHeader();
			UpdateLeftConnectorRectangle();
			UpdateRightConnectorRectangle();
			InitFooter();
			UpdateSelectedMarkers();
			InitAccordionGroup();
			InitClock();
			InitRegion();
			InitDimensions();
		}
	}
}
