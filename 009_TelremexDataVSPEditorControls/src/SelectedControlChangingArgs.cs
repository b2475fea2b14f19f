/*
 * Event arguments that carry a control and a two-state flag, reporting a change from the old flag
 * value to its inverse.
 */
using System;

namespace Telremex.Data.VSPEditor.Controls
{
	public class SelectedControlChangingArgs : EventArgs
	{
		private ISelectedControl _control;
		private bool _oldValue;

		public bool OldValue
		{
			get
			{
				return this._oldValue;
			}
		}

		public bool NewValue
		{
			get
			{
				// Derived rather than stored, so it always flips the old value: old false gives
				// new true.
				return !this._oldValue;
			}
		}

		public ISelectedControl Control
		{
			get
			{
				return this._control;
			}
		}

		/// <summary>
		/// Defaults the old value to false, so NewValue reports true.
		/// </summary>
		public SelectedControlChangingArgs(ISelectedControl control) : this(control, false)
		{
		}

		public SelectedControlChangingArgs(ISelectedControl control, bool oldValue)
		{
			this._control = control;
			this._oldValue = oldValue;
		}
	}
}
