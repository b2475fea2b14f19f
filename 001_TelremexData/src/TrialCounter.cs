using System;
using System.IO;

namespace Telremex.Data
{
    /// <summary>
    /// Counts the executions of the trial edition for TrialGuard. The count is kept per user in a
    /// file under the local application data folder, so it carries over between runs.
    /// </summary>
    internal static class TrialCounter
    {
        private const int Limit = 10;

        private static int executionCount;

        /// <summary>
        /// The number of the current execution, as counted by the last IsWithinLimit.
        /// </summary>
        internal static int ExecutionCount
        {
            get { return executionCount; }
        }

        /// <summary>
        /// Counts one more execution and tells whether it is still within the limit of ten.
        /// </summary>
        internal static bool IsWithinLimit
        {
            get
            {
                string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Telremex"), "Telremex.Data.trial");
                int count = 0;
                if (File.Exists(path))
                {
                    int.TryParse(File.ReadAllText(path).Trim(), out count);
                }
                count++;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, count.ToString());
                executionCount = count;
                return count <= Limit;
            }
        }
    }
}
