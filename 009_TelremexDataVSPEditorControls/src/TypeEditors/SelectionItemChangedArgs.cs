/*
 * Event data for a selection change, carrying the old and new items as untyped objects fixed at
 * construction.
 */
using System;

namespace Telremex.Data.VSPEditor.Controls.TypeEditors
{
	public class SelectionItemChangedArgs:EventArgs
	{
		object _newItem;
        object _oldItem;

		public object OldItem
		{
			get{return _oldItem;}
		}

		public object NewItem
		{
			get{return _newItem;}
		}

		public SelectionItemChangedArgs(object oldItem,object newItem)
		{
			_oldItem=oldItem;
			_newItem=newItem;
		}
	}
}
