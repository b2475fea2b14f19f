/*
 * Shows warning message boxes, titled with the application's product name, that explain why a name
 * was refused: one nested prompt class for a missing name and one for forbidden characters.
 * PromptHost holds one shared Prompter that callers reach through Current.
 */
using System.Windows.Forms;

namespace Telremex.Prompting
{
    /// <summary>
    /// Tells the user why a name typed in the designer is refused.
    /// </summary>
    internal class Prompter
    {
        internal readonly RequiredPrompt Required = new RequiredPrompt();
        internal readonly InvalidCharsPrompt InvalidChars = new InvalidCharsPrompt();

        internal class RequiredPrompt
        {
            internal void Show(string what)
            {
                MessageBox.Show(string.Format("The {0} is required.", what), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal class InvalidCharsPrompt
        {
            internal void Show(string what, string chars)
            {
                // The characters are inserted exactly as passed, so the caller decides how the
                // list reads.
                MessageBox.Show(string.Format("The {0} must not contain: {1}", what, chars), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// The prompter the name checks use.
    /// </summary>
    internal static class PromptHost
    {
        /// <summary>
        /// Created once, when PromptHost is first used, and shared by every caller; the prompts
        /// keep no state between calls.
        /// </summary>
        internal static readonly Telremex.Prompting.Prompter Current = new Telremex.Prompting.Prompter();
    }
}
