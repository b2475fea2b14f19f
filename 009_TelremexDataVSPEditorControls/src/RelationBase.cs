/*
 * Models a connection line between an origin list item and a destination relation control, and
 * keeps the line's end points and the connector markers on both controls in step. When the origin
 * moves or resizes, CalculateLineLayout measures the four side pairings and picks the shortest. It
 * passes that pairing to SetStartingSide and SetEndingSide, which add, swap or remove markers and
 * store the end points. CheckVisibleStatus joins the raw visible flag with the state of both ends.
 * When that combined value flips, it adds or removes the markers for the current sides, and the
 * side setters consult it so markers are touched only while the line counts as shown.
 */
using System;

using System.Drawing;

namespace Telremex.Data.VSPEditor.Controls
{
	public abstract class RelationBase : VirtualControlBase, ICloneable
	{
		protected ConnectorSide _startingSide;
		protected ConnectorSide _endingSide;
		
		protected Point _lineStartingPoint;
		protected Point _lineEndingPoint;
		
		/// <summary>
		/// Descriptor read by GetEndingStatus, which dereferences it without a null test, so it
		/// must be set before any visibility check runs.
		/// </summary>
		protected EntityDescriptor _entityDescriptor;
		
		/// <summary>
		/// Destination control whose left or right plug-in point ends the line and which receives
		/// the ending-side markers; CalculateLineLayout does nothing while it is null.
		/// </summary>
		protected IRelationControl _relationControlDestination;
		
		protected int _lineWidth = 4;
		
		/// <summary>
		/// Set only from the constructor argument; this class exposes no setter for it.
		/// </summary>
		protected string _entityDestinationName = String.Empty;
		
		public EntityDescriptor EntityDescriptor {
			get { return _entityDescriptor; }
			set { SetEntityDescriptor(value); }
		}
		
		public string EntityDestinationName {
			get { return _entityDestinationName; }
		}
		
		/// <summary>
		/// Null when the parent is not a ListBoxItem; CalculateLineLayout tests for that, but
		/// InitializeComponents, the status checks and the starting-side code dereference it
		/// directly.
		/// </summary>
		public EntityAccordion.ListBoxItem Origin {
			get { return _parent as EntityAccordion.ListBoxItem; }
		}
		
		bool _registered = false;
		
		public bool Registered {
			get {
				return this._registered;
			}
			// Only a real change takes effect. Unregistering sets both sides to None, which
			// removes the markers while the line counts as visible and zeroes both points;
			// registering again changes nothing until a layout pass picks sides.
			set {
				if (this._registered != value) {
					this._registered = value;
					if (value == false) {
						SetStartingSide(ConnectorSide.None);
						SetEndingSide(ConnectorSide.None);
					}
				}
			}
		}
		
		public RelationBase(EntityAccordion.ListBoxItem origin, string entity)
			: base(origin)
		{
			_entityDestinationName = entity;
		}
		
		/// <summary>
		/// Cached combined visibility returned by GetVisible; CheckVisibleStatus acts only when its
		/// new result differs from this value.
		/// </summary>
		bool _done = true;
		
		protected internal virtual bool CheckVisibleStatus()
		{
			bool startingStatus = GetStartingStatus();
			bool endingStatus = GetEndingStatus();
			
			bool status = (this._visible && startingStatus && endingStatus) ? true : false;
			if (this._done != status) {
				this._done = status;
				// Turning visible: neither side can be None here, since both status checks require
				// a side. Markers are added directly, and the setter calls that follow pass the
				// unchanged sides, so they only refresh the end points.
				if (this._done) {
					if (_endingSide == ConnectorSide.Left)
						_relationControlDestination.AddLeftConnector();
					else if (_endingSide == ConnectorSide.Right)
						_relationControlDestination.AddRightConnector();
					
					if (_startingSide == ConnectorSide.Left)
						Origin.AddLeftConnector();
					else if (_startingSide == ConnectorSide.Right)
						Origin.AddRightConnector();
					
					SetStartingSide(_startingSide);
					SetEndingSide(_endingSide);
				}
				else {
					// Turning hidden: remove the markers for whatever sides are set; a None side
					// removes nothing.
					if (_endingSide == ConnectorSide.Left)
						_relationControlDestination.RemoveLeftConnector();
					else if (_endingSide == ConnectorSide.Right)
						_relationControlDestination.RemoveRightConnector();
					
					if (_startingSide == ConnectorSide.Left)
						Origin.RemoveLeftConnector();
					else if (_startingSide == ConnectorSide.Right)
						Origin.RemoveRightConnector();
				}
			}
			return this._done;
		}
		
		/// <summary>
		/// Visible reports the combined state, not the raw _visible flag. The side setters test it,
		/// so while the line is hidden a side change adds or removes no marker, and the new one
		/// is added once this check turns true.
		/// </summary>
		protected override bool GetVisible()
		{
			return this._done;
		}
		
		protected override void SetVisible(bool value)
		{
			// Stores the raw flag, then recomputes the combined state, which may add or remove
			// markers on both controls.
			if (this._visible != value) {
				this._visible = value;
				CheckVisibleStatus();
			}
		}
		
		protected virtual void SetEntityDescriptor(EntityDescriptor e)
		{
			if (this._entityDescriptor != e) {
				this._entityDescriptor = e;
			}
		}
		
		protected override void InitializeComponents()
		{
			// Origin must already be set here; every move or resize of the origin re-runs the
			// layout.
			Origin.LocationChanged += OriginLocationChanged;
			Origin.SizeChanged += OriginSizeChanged;
			
			base.InitializeComponents();
		}
		
		private int LowestPath(System.Collections.Generic.List<double> array)
		{
			// Returns the index of the smallest value, the first one winning ties since the test
			// is strict, or -1 for an empty list; num below zero means no value taken yet.
			// Example: [5, 3, 3, 7] takes 5 at 0, then 3 at 1, skips the equal 3, and returns 1.
			int rCode = -1;
			double num = -1;
			for (int i = 0; i < array.Count; i++) {
				if (num < 0 || num > array[i]) {
					num = (double)array[i];
					rCode = i;
				}
			}
			return rCode;
		}
		
		/// <summary>
		/// Access the points and determine the lowest path for the line
		/// </summary>
		protected virtual void CalculateLineLayout()
		{
			if (_relationControlDestination == null)
				return;
			
			if (Origin == null)
				return;
			
			System.Collections.Generic.List<double> array = new System.Collections.Generic.List<double>();
			
			// Order matters: index 0 is right to right, 1 right to left, 2 left to left, 3 left to
			// right, matching the switch below.
			array.Add(Renderers.Distance(
				Origin.RightPlugInConnPoint,
				_relationControlDestination.RightPlugInConnPoint
				));
			array.Add(Renderers.Distance(
				Origin.RightPlugInConnPoint,
				_relationControlDestination.LeftPlugInConnPoint
				));
			array.Add(Renderers.Distance(
				Origin.LeftPlugInConnPoint,
				_relationControlDestination.LeftPlugInConnPoint
				));
			array.Add(Renderers.Distance(
				Origin.LeftPlugInConnPoint,
				_relationControlDestination.RightPlugInConnPoint
				));
			
			// With four entries the index is 0 to 3, so one case always runs. If the shortest
			// pairing is unchanged after a move, the setters take their same-side branch and only
			// refresh the points.
			int index = LowestPath(array);
			
			switch (index) {
				case 0:
					
					SetStartingSide(ConnectorSide.Right);
					SetEndingSide(ConnectorSide.Right);
					break;
					
				case 1:
					SetStartingSide(ConnectorSide.Right);
					SetEndingSide(ConnectorSide.Left);
					break;
					
				case 2:
					SetStartingSide(ConnectorSide.Left);
					SetEndingSide(ConnectorSide.Left);
					break;
					
				case 3:
					
					SetStartingSide(ConnectorSide.Left);
					SetEndingSide(ConnectorSide.Right);
					break;
			}
		}
		
		protected virtual void OriginSizeChanged(object sender, SizeChangedArgs e)
		{
			CalculateLineLayout();
			// InitRegion follows the layout, so it runs after the end points have been updated.
			InitRegion();
		}
		
		protected virtual void OriginLocationChanged(object sender, LocationChangedArgs e)
		{
			CalculateLineLayout();
			InitRegion();
		}
		
		#region Line Drawing Code
		
		protected virtual bool GetEndingStatus()
		{
			return (_endingSide != ConnectorSide.None && _entityDescriptor.Visible && !_entityDescriptor.Collapse);
		}
		
		protected virtual bool GetStartingStatus()
		{
			// Besides a side and a visible, non-collapsed descriptor, the origin control's own
			// Visible is also required, which the ending check does not test.
			return (_startingSide != ConnectorSide.None && Origin.Visible && Origin.EntityDescriptor.Visible && !Origin.EntityDescriptor.Collapse);
		}
		
		protected virtual void SetEndingSide(ConnectorSide s)
		{
			// Same side: markers stay as they are and only the end point is re-read, since the
			// destination may have moved.
			if (this._endingSide == s) {
				if (s == ConnectorSide.None)
					_lineEndingPoint = new Point(0, 0);
				else if (s == ConnectorSide.Left)
					_lineEndingPoint = this._relationControlDestination.LeftPlugInConnPoint;
				else if (s == ConnectorSide.Right)
					_lineEndingPoint = this._relationControlDestination.RightPlugInConnPoint;
			}
			else {
				if (s == ConnectorSide.None) {
					// Markers are removed only while the line counts as visible, because
					// CheckVisibleStatus has already removed them for a hidden line.
					if (Visible && _endingSide == ConnectorSide.Left)
						_relationControlDestination.RemoveLeftConnector();
					else if (Visible && _endingSide == ConnectorSide.Right)
						_relationControlDestination.RemoveRightConnector();
					
					_lineEndingPoint = new Point(0, 0);
				}
				else if (s == ConnectorSide.Left) {
					if (_endingSide == ConnectorSide.None) {
						
						if (Visible) {
							_relationControlDestination.AddLeftConnector();
						}
					}
					else if (_endingSide == ConnectorSide.Right) {
						if (Visible) {
							// Switching sides on a shown line moves the existing marker instead of
							// removing one and adding another.
							_relationControlDestination.ChangeToLeftConnector();
						}
						else {
							// A hidden line holds no marker here, as CheckVisibleStatus removed it. The
							// new one is added once CheckVisibleStatus sees the line become visible.
						}
					}
					
					_lineEndingPoint = _relationControlDestination.LeftPlugInConnPoint;
				}
				else if (s == ConnectorSide.Right) {
					if (_endingSide == ConnectorSide.None) {
						if (Visible) {
							_relationControlDestination.AddRightConnector();
						}
					}
					else if (_endingSide == ConnectorSide.Left) {
						if (Visible) {
							_relationControlDestination.ChangeToRightConnector();
						}
						else {
							// A hidden line holds no marker here.
						}
					}
					
					_lineEndingPoint = _relationControlDestination.RightPlugInConnPoint;
				}
				// The side is stored last so the branches above can compare against the previous
				// side.
				this._endingSide = s;
			}
		}
		
		protected virtual void SetStartingSide(ConnectorSide s)
		{
			// Mirrors SetEndingSide for the origin: the same side only refreshes the point from
			// the origin's current plug-in points.
			if (this._startingSide == s) {
				if (s == ConnectorSide.None)
					_lineStartingPoint = new Point(0, 0);
				else if (s == ConnectorSide.Left)
					_lineStartingPoint = Origin.LeftPlugInConnPoint;
				else if (s == ConnectorSide.Right)
					_lineStartingPoint = Origin.RightPlugInConnPoint;
			}
			else {
				if (s == ConnectorSide.None) {
					if (Visible && _startingSide == ConnectorSide.Left)
						Origin.RemoveLeftConnector();
					else if (Visible && _startingSide == ConnectorSide.Right)
						Origin.RemoveRightConnector();
					
					_lineStartingPoint = new Point(0, 0);
				}
				else if (s == ConnectorSide.Left) {
					if (_startingSide == ConnectorSide.None) {
						if (Visible) {
							Origin.AddLeftConnector();
						}
					}
					else if (_startingSide == ConnectorSide.Right) {
						if (Visible) {
							Origin.ChangeToLeftConnector();
						}
						else {
							// A hidden line holds no marker here.
						}
					}
					
					_lineStartingPoint = Origin.LeftPlugInConnPoint;
				}
				else if (s == ConnectorSide.Right) {
					if (_startingSide == ConnectorSide.None) {
						if (Visible) {
							Origin.AddRightConnector();
						}
					}
					else if (_startingSide == ConnectorSide.Left) {
						if (Visible) {
							Origin.ChangeToRightConnector();
						}
						else {
							// A hidden line holds no marker here.
						}
					}
					
					_lineStartingPoint = Origin.RightPlugInConnPoint;
				}
				this._startingSide = s;
			}
		}
		
		#endregion
		
		#region ICloneable Implementation
    	
		protected abstract RelationBase Clone(RelationBase b);
		
    	/// <summary>
    	/// Delegates to the subclass overload, passing this instance as the source to copy.
    	/// </summary>
    	public object Clone()
    	{
    		return Clone(this);
    	}
    	#endregion
	}
}
