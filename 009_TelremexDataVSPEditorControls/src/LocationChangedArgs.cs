/*
 * Carries the old and new coordinates of a location change, plus a flag value saying which axes
 * changed. XChanged and YChanged test that flag value bitwise, so one instance can report a move
 * along X, Y or both.
 */
using System;

namespace Telremex.Data.VSPEditor.Controls
{
	public class LocationChangedArgs : EventArgs
	{
		private int _oldX;
		private int _newX;
		private int _oldY;
		private int _newY;

		public int OldX
		{
			get { return _oldX; }
		}

		public int NewX
		{
			get { return _newX; }
		}

		public int OldY
		{
			get { return _oldY; }
		}

		public int NewY
		{
			get { return _newY; }
		}

		public bool XChanged
		{
			// True whenever the X flag is set in the type, even if OldX equals NewX.
			get { return ((this.LocationChangedType & LocationChangedType.X) != 0); }
		}

		public bool YChanged
		{
			get { return ((this.LocationChangedType & LocationChangedType.Y) != 0); }
		}

		public LocationChangedType LocationChangedType
		{
			get { return _locationChangedType; }
		}

		private LocationChangedType _locationChangedType = LocationChangedType.X;

		/// <summary>
		/// Leaves all four coordinates at zero, so only the flag-based properties carry meaning.
		/// </summary>
		public LocationChangedArgs(LocationChangedType t)
		{
			_locationChangedType = t;
		}

		public LocationChangedArgs(LocationChangedType t, int oldX, int newX, int oldY, int newY)
		{
			_locationChangedType = t;
			_oldX = oldX;
			_newX = newX;
			_oldY = oldY;
			_newY = newY;
		}
	}
}
