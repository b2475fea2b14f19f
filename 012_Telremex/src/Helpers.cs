/*
 * Holds static checks on objects: one tests whether a string is a plain signed decimal number, the
 * other whether an object is a boxed value type.
 */
using System;

namespace Telremex
{
    internal class Helpers
    {
        public Helpers()
        {
        }

        public static class ObjectHelper
        {
            /// <summary>
            /// 检测是否为数值
            /// </summary>
            public static bool IsNumericString(string value)
            {
                // Null gives false. "-3.5" and "+7" match, but "3.", ".5" and "1e5" fail, because
                // the pattern needs digits on both sides of a dot.
                if (value != null)
                    return System.Text.RegularExpressions.Regex.IsMatch(value, @"^[+-]?[0-9]+([\.][0-9]+)?$");
                return false;
            }

            public static bool IsImplValueType(object obj)
            {
                // A null argument gives false, since the "is" test fails on null.
                return obj is ValueType;
            }
        }
    }
}
