/*
 * Exposes an array of SQL components as a read-only list that wraps the array without copying it.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Telremex.Data
{
	[ComVisible(true)]
	public class SqlComponentCollection : ReadOnlyCollection<ISqlComponent>
	{
		public SqlComponentCollection(ISqlComponent[] components)
			: base(components)
		{ }
	}
}
