using System;

namespace Telremex.Data.VSPEditor90.Controls.TypeEditors
{
    /// <summary>
    /// One entry of a table node's context menu in the entity editor: its text and the handler
    /// its click runs.
    /// </summary>
    internal sealed class TreeNodeMenuItem
    {
        public TreeNodeMenuItem(string text, EventHandler clickMenuEventHandler)
        {
            Text = text;
            ClickMenuEventHandler = clickMenuEventHandler;
        }

        public string Text { get; private set; }

        public EventHandler ClickMenuEventHandler { get; private set; }
    }
}
