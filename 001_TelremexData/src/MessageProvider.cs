using System;
using System.Collections;
using System.Text;

namespace Telremex.Diagnostics
{
    /// <summary>
    /// Base of the message builders: turns types and values into the text placed in messages.
    /// </summary>
    internal abstract class MessageProvider
    {
        /// <summary>
        /// A type gives its full name, an enum value its name, null the word "null", any other
        /// value its text.
        /// </summary>
        internal static string FormatValue(object value)
        {
            if (value == null)
            {
                return "null";
            }
            Type type = value as Type;
            if (type != null)
            {
                return type.FullName;
            }
            return value.ToString();
        }

        /// <summary>
        /// Joins the formatted values with ", ", putting the conjunction (e.g. "or") before the
        /// last one when it is given: "A, B or C".
        /// </summary>
        internal static string FormatValues(IEnumerable values, string conjunction = null)
        {
            ArrayList items = new ArrayList();
            if (values != null)
            {
                foreach (object value in values)
                {
                    items.Add(FormatValue(value));
                }
            }
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(i == items.Count - 1 && !string.IsNullOrEmpty(conjunction) ? " " + conjunction + " " : ", ");
                }
                text.Append(items[i]);
            }
            return text.ToString();
        }
    }
}
