/*
 * Hands out process-wide sequential names for parameters and tables, with a separate thread-safe
 * counter for each kind.
 */
using Telremex.Data.Common;

namespace Telremex.Data
{
    internal static class UniqueNames
    {
        internal static class Parameter
        {
            /// <summary>
            /// Starts at -1 so the first Next returns P0, then P1; Interlocked.Increment wraps past
            /// int.MaxValue to int.MinValue.
            /// </summary>
            private static int counter = -1;
            private const string Prefix = "P";

            internal static string Next()
            {
                int id = System.Threading.Interlocked.Increment(ref counter);

                return Prefix + id;
            }
        }

        internal static class Table
        {
            private static int counter = -1;
            private const string Prefix = "T";

            internal static string Next()
            {
                int id = System.Threading.Interlocked.Increment(ref counter);

                return Prefix + id;
            }
        }
    }
}
