namespace Telremex
{
    //
    // Сводка:
    //     Data that can be used to replace constant values.
    internal class Constants
    {
        internal class Patterns
        {
            //
            // Сводка:
            //     Regex pattern used to determine if a value is a number.
            public const string Number = "^[+-]?[0-9]+[\\.]?[0-9]+$";
        }

        internal class Settings
        {
            internal class Root
            {
                internal class Directory
                {
                    internal class Field
                    {
                        /// <summary>
                        /// Field name strings kept in one place, so a renamed field has to be
                        /// changed here to match.
                        /// </summary>
                        internal const string Name = "m_RootDir";
                    }
                }
            }

            internal class Assembly
            {
                internal class Field
                {
                    internal const string Name = "m_assemblyData";
                }

                internal class Directory
                {
                    internal class Field
                    {
                        internal const string Name = "m_strDir";
                    }
                }
            }
        }
    }
}
