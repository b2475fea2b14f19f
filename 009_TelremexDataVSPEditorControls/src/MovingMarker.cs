/*
 * Drag outline that sits over a target control. It copies the target's rectangle, lets the user
 * drag it with the left button and, on release, moves the target to where the outline ended.
 * During the drag, each mouse move asks the owning diagram to repaint the marker around the change
 * of its X and Y. Releasing over the marker or leaving it hides the marker and clears the
 * diagram's MovingMarker reference.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
	public class MovingMarker : VirtualControlBase
	{
		private bool _moving = false;
		/// <summary>
		/// Pointer-to-corner distance, negated. For example, a marker at X 100 clicked at X 130
		/// stores -30, so a later move to X 150 puts the marker at 120 and the outline does not
		/// jump under the pointer.
		/// </summary>
		private Point _offset = new Point(0, 0);
		private Pen _movePen;
		private VirtualControlBase _controlTarget = null;

		public VirtualControlBase ControlTarget
		{
			get { return _controlTarget; }

			set { SetControlTarget(value); }
		}

		public EntityDiagram EntityDiagram
		{
			get { return this.ControlPainter as EntityDiagram; }
			set { this.ControlPainter = value; }
		}

		private Color _color = DrawingResources.Colors.ShadowLight;

		public MovingMarker(VirtualControlBase c)
		{
			this.ControlTarget = c;
		}

		protected override void OnLocationChanged(LocationChangedArgs e)
		{
			InitRegion();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (IsVisible(e.X, e.Y) && e.Button == MouseButtons.Left)
			{
				_moving = true;
				_offset = new Point(-(e.X - this.X), -(e.Y - this.Y));
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && _moving)
			{
				if (this.Visible && this.EntityDiagram != null)
				{
					// Called once before X and Y change and once after, so the diagram sees both
					// the old and the new position.
					this.EntityDiagram.RepaintMovement(this, true, false);
				}

				Point p = new Point(e.X, e.Y);
				p.Offset(_offset.X, _offset.Y);
				this.X = p.X;
				this.Y = p.Y;

				if (this.Visible && this.EntityDiagram != null)
				{
					this.EntityDiagram.RepaintMovement(this, false, true);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (IsVisible(e.X, e.Y))
			{
				if (e.Button == MouseButtons.Left)
				{
					if (_moving)
					{
						_moving = false;
						if (this.ControlTarget != null)
						{
							// Same before-and-after pair, but around the target, whose position
							// changes in between.
							this.ControlPainter.RepaintMovement(this.ControlTarget, true, false);
							// An entity is moved as by the user, raising its EntityLocationChanged.
							if (this.ControlTarget is EntityDescriptor)
							{
								((EntityDescriptor)this.ControlTarget).UpdateX(this.X);
								((EntityDescriptor)this.ControlTarget).UpdateY(this.Y);
							}
							else
							{
								// Targets that are not entities just take the marker's coordinates
								// directly.
								this.ControlTarget.X = this.X;
								this.ControlTarget.Y = this.Y;
							}
							this.Hide();
							this.ControlPainter.RepaintMovement(this.ControlTarget, false, true);
							this.EntityDiagram.MovingMarker = null;
						}
					}
				}
			}
		}

		public override void MouseHover(System.EventArgs e)
		{
			base.MouseHover(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving ends any drag without moving the target; only the marker itself is
			// repainted.
			_moving = false;
			this.ControlPainter.RepaintMovement(this, true, true);
			this.Hide();
			this.EntityDiagram.MovingMarker = null;
		}

		protected override void OnPaintTop(Graphics g)
		{
			if (_visible)
			{
				// The color is reset on every paint because OnPaintClear recolors the same pen.
				_movePen.Color = _color;
				g.DrawRectangle(_movePen, _clientRectangle);
			}
		}

		protected override void OnPaintClear(Graphics g, Color c)
		{
			// Draws the same outline in the given color over the marker.
			_movePen.Color = c;
			g.DrawRectangle(_movePen, _clientRectangle);
		}

		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// The pen exists only once InitializeComponents has run.
					if (_movePen != null)
					{
						_movePen.Dispose();
					}
				}
				base.Dispose(disposing);
			}
		}

		protected override void InitializeComponents()
		{
			InitializePen();
		}

		protected override void InitRegion()
		{
			// A zero or negative size keeps the previous region instead of building an empty one.
			if (this.Height > 0 && this.Width > 0)
			{
				if (_region != null)
				{
					_region.Dispose();
				}
				_region = new Region(_clientRectangle);
			}
		}

		private void SetControlTarget(VirtualControlBase newValue)
		{
			// Assigning the same target again does nothing. A new target's rectangle is copied
			// first, so the region is built from the new bounds.
			if (_controlTarget != newValue)
			{
				_controlTarget = newValue;
				RefreshRectangle();
				InitRegion();
			}
		}

		private void InitializePen()
		{
			if (_movePen == null)
			{
				// Width 3 with Inset alignment keeps the stroke inside the rectangle, so the
				// outline stays within the target's bounds.
				_movePen = new Pen(_color, 3f);
			}
			else
			{
				_movePen.Color = _color;
			}
			_movePen.Alignment = PenAlignment.Inset;
		}

		private void RefreshRectangle()
		{
			if (this.ControlTarget != null)
			{
				// With a null target the current rectangle is kept.
				this.ClientRectangle = this.ControlTarget.ClientRectangle;
			}
		}
	}
}
