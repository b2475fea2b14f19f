using System;
using Microsoft.Win32;

namespace Telremex.Data.VSPEditorSetupAction {
    /// <summary>
    /// This holds the checks RegistrySetup makes before it touches an IDE version: which Visual
    /// Studio versions are installed, and whether the 32-bit IDE keys sit under Wow6432Node.
    /// </summary>
    internal static class Utility {
        internal static class Win32 {
            /// <summary>
            /// True on a 64-bit OS, where the 32-bit IDE versions keep their keys under
            /// SOFTWARE\Wow6432Node and the shim lives in SysWOW64.
            /// </summary>
            internal static bool Is64Bit {
                get { return Environment.Is64BitOperatingSystem; }
            }
        }

        internal static class VisualStudio {
            internal static bool VisualStudio2005Installed {
                get { return isInstalled("8.0"); }
            }

            internal static bool VisualStudio2008Installed {
                get { return isInstalled("9.0"); }
            }

            internal static bool VisualStudio2010Installed {
                get { return isInstalled("10.0"); }
            }

            internal static bool VisualStudio2012Installed {
                get { return isInstalled("11.0"); }
            }

            internal static bool VisualStudio2013Installed {
                get { return isInstalled("12.0"); }
            }

            /// <summary>
            /// A version counts as installed when its Setup\VS key, the one RegistrySetup reads
            /// EnvironmentDirectory, ProductDir and EnvironmentPath from, names the IDE executable.
            /// </summary>
            private static bool isInstalled(string version) {
                string setupKey;

                if (Win32.Is64Bit) {
                    setupKey = @"SOFTWARE\Wow6432Node\Microsoft\VisualStudio\" + version + @"\Setup\VS";
                }
                else {
                    setupKey = @"SOFTWARE\Microsoft\VisualStudio\" + version + @"\Setup\VS";
                }

                using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(setupKey)) {
                    return subKey != null && subKey.GetValue("EnvironmentPath") != null;
                }
            }
        }
    }
}
