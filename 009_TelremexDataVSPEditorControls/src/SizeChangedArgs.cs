/*
 * Carries the old and new height and width of a size change, plus a flag value saying which
 * dimensions changed. HeightChanged and WidthChanged test that flag value bitwise, so one instance
 * can report a change to either dimension or both.
 */
using System;

namespace Telremex.Data.VSPEditor.Controls
{
	public class SizeChangedArgs : EventArgs
	{
		private int _oldHeight;
		private int _newHeight;
		private int _oldWidth;
		private int _newWidth;

		public int OldHeight
		{
			get { return _oldHeight; }
		}

		public int NewHeight
		{
			get { return _newHeight; }
		}

		public int OldWidth
		{
			get { return _oldWidth; }
		}

		public int NewWidth
		{
			get { return _newWidth; }
		}

		public bool HeightChanged
		{
			// True whenever the Height flag is set, even if the old and new heights are equal.
			get { return ((this.SizeChangedType & SizeChangedType.Height) != 0); }
		}

		public bool WidthChanged
		{
			get { return ((this.SizeChangedType & SizeChangedType.Width) != 0); }
		}

		public SizeChangedType SizeChangedType
		{
			get { return _sizeChangedType; }
		}

		private SizeChangedType _sizeChangedType = SizeChangedType.Height;

		/// <summary>
		/// Leaves all four sizes at zero, so only the flag-based properties carry meaning.
		/// </summary>
		public SizeChangedArgs(SizeChangedType t)
		{
			_sizeChangedType = t;
		}

		public SizeChangedArgs(SizeChangedType t, int oldHeight, int newHeight, int oldWidth, int newWidth)
		{
			_sizeChangedType = t;
			_oldHeight = oldHeight;
			_newHeight = newHeight;
			_oldWidth = oldWidth;
			_newWidth = newWidth;
		}
	}
}
