/*
 * Event data holding one ISelectedControl, set only by the constructor without a null check and
 * exposed read-only.
 */
using System;

namespace Telremex.Data.VSPEditor.Controls
{
	public class SelectedControlChangedArgs : EventArgs
	{
		private ISelectedControl control;
		public ISelectedControl Control
		{
			get
			{
				return this.control;
			}
		}
		public SelectedControlChangedArgs(ISelectedControl control)
		{
			this.control = control;
		}
	}
}
