namespace Telremex.Data.VSPEditor.Controls.TypeEditors
{
    /// <summary>
    /// An extra context-menu entry of a tree node: its text and its click handler.
    /// </summary>
    internal sealed class TreeNodeExtra
    {
        internal readonly string Text;

        internal readonly System.EventHandler Click;

        internal TreeNodeExtra(string text, System.EventHandler click)
        {
            Text = text;
            Click = click;
        }
    }
}
