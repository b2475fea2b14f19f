/*
 * Holds process-wide editor settings as static fields: a string-comparison mode and a global
 * read-only switch. GetStringComparer turns the mode into the matching StringComparer.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    using System;

    internal class EditorOptions
    {
        /// <summary>
        /// Maps each StringComparison value to the StringComparer with the same rules, so
        /// comparisons and keyed lookups follow one setting.
        /// </summary>
        internal static StringComparer GetStringComparer()
        {
            switch (StringComparisonMode)
            {
                case StringComparison.CurrentCultureIgnoreCase:
                    return StringComparer.CurrentCultureIgnoreCase;

                case StringComparison.InvariantCulture:
                    return StringComparer.InvariantCulture;

                case StringComparison.InvariantCultureIgnoreCase:
                    return StringComparer.InvariantCultureIgnoreCase;

                case StringComparison.Ordinal:
                    return StringComparer.Ordinal;

                case StringComparison.OrdinalIgnoreCase:
                    return StringComparer.OrdinalIgnoreCase;
            }
            // Reached for CurrentCulture and for any value the switch does not list.
            return StringComparer.CurrentCulture;
        }

        internal static StringComparison StringComparisonMode = StringComparison.InvariantCulture;
        /// <summary>
        /// When true, collection editors show no edit button and their forms are not editable.
        /// </summary>
        internal static bool ReadOnly = false;
    }
}
