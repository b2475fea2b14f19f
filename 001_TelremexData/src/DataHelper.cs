/*
 * Declares an internal sealed class that has no members of its own.
 */
using System.Data.Common;

namespace Telremex.Data
{
	internal sealed class DataHelper
	{ }
}
