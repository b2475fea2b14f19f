/*
 * Wraps one object in a class whose field any holder can reassign.
 */
using System.Data.Common;
using System.Management;
using System.Windows.Forms;

namespace Telremex.Data
{
	internal class ValueHolder
	{		
		internal object Value;

		internal ValueHolder(object value)
		{
			Value = value;
		}
	}
}
