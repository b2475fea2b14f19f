/*
 * Shows a list of data objects as stacked clickable rows and tracks which object is selected. Each
 * SelectionItem adds itself to its parent's Controls in its constructor, and OnControlAdded then
 * positions it, records it in childItems and grows the control to fit all rows. Bind disposes
 * every existing row and adds one per element. A left click on a row sets SelectedItem, which
 * raises SelectionItemChanged with the old and new objects. Rows paint their own text and take
 * their hover colours from the parent's private fields.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Telremex;

namespace Telremex.Data.VSPEditor.Controls.TypeEditors
{
    public class SelectionControl : UserControl
    {
        public event EventHandler<SelectionItemChangedArgs> SelectionItemChanged;
        private object selectedItem;

        /// <summary>
        /// The setter compares references, so assigning the same instance again raises no event.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    object oldItem = selectedItem;
                    selectedItem = value;
                    OnSelectionItemChanged(oldItem, value);
                }
            }
        }

        private Color hoverColor = DrawingResources.Colors.HighlightMedium;
        private Color hoverTextColor = SystemColors.HighlightText;

        /// <summary>
        /// Holds the rows in display order, so a row's index times DefaultHeight gives its Y
        /// position.
        /// </summary>
        private List<SelectionItem> childItems = new List<SelectionItem>();

        public SelectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The row is never added here explicitly: its constructor sets Parent, which adds it to
        /// Controls and triggers OnControlAdded before DataItem is assigned.
        /// </summary>
        public void Add(object item)
        {
            SelectionItem selectItem = new SelectionItem(this);
            selectItem.DataItem = item;
        }

        public void Bind(IEnumerable data)
        {
            // The rows are copied first because Clear empties Controls. Each removal runs
            // OnControlRemoved, which restacks the remaining rows and can reset SelectedItem to
            // null, before the row is disposed.
            Control[] oldRows = new Control[Controls.Count];
            Controls.CopyTo(oldRows, 0);
            Controls.Clear();
            foreach (Control row in oldRows) row.Dispose();

            // A null sequence leaves the control empty, with zero height.
            if (data == null) return;

            foreach (object item in data) Add(item);
        }

        /// <summary>
        /// Any child that is not a SelectionItem throws before the base handler runs.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            if (e.Control is SelectionItem)
            {
                SelectionItem item = e.Control as SelectionItem;
                // The count before adding is the new row's index; for example, a third row gets
                // index 2 and sits at Y 36, and the height becomes 54.
                LocationItem(item, childItems.Count);
                childItems.Add(item);
                item.Width = this.Width;

                HeightContorl();
            }
            else throw new ArgumentException("Invalid Item !");
            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is SelectionItem)
            {
                SelectionItem item = e.Control as SelectionItem;
                // The index is read before removal so that only the rows after it are shifted up.
                int index = childItems.IndexOf(item);
                if (childItems.Remove(item))
                {
                    // For example, removing the middle row of three moves the last row from Y 36
                    // to 18, and the height drops to 36.
                    LocationItemByIndex(index);
                    HeightContorl();
                    // Clears the selection when the removed row held the selected object,
                    // comparing by reference.
                    if (item.DataItem == selectedItem) SelectedItem = null;
                }
            }
        }

        protected virtual void OnSelectionItemChanged(object oldItem, object newItem)
        {
            if (SelectionItemChanged != null) SelectionItemChanged(this, new SelectionItemChangedArgs(oldItem, newItem));
        }

        private void HeightContorl()
        {
            Height = childItems.Count * SelectionItem.DefaultHeight;
        }

        private void LocationItemByIndex(int beginIndex)
        {
            for (int i = beginIndex; i < childItems.Count; i++) LocationItem(childItems[i], i);
        }

        private void LocationItem(SelectionItem item, int index)
        {
            int locY = index * SelectionItem.DefaultHeight;
            item.Location = new Point(0,locY);
        }

        private void InitializeComponent()
        {
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        public class SelectionItem : Panel
        {
            /// <summary>
            /// Used both as each row's height and as the spacing used to stack rows.
            /// </summary>
            internal const int DefaultHeight = 18;

            private object dataItem;

            private bool isHover = false;

            private SolidBrush backColorBrush;

            private SolidBrush foreColorBrush;

            public SelectionControl Parent
            {
                get { return base.Parent as SelectionControl; }
                // Setting this adds the row to the given control's Controls, so positioning and
                // sizing happen through that control's OnControlAdded.
                set { if (base.Parent != value) value.Controls.Add (this); }
            }

            public object DataItem
            {
                get { return dataItem; }
                set
                {
                    // The display text is computed only when DataItem changes. Setting it to null
                    // keeps the previous text, and later changes to the object are not shown.
                    if (dataItem != value)
                    {
                        dataItem = value;

                        if (dataItem != null)
                            tDisplayText = GetDataText();
                    }
                }
            }

            private string tDisplayText = string.Empty;

            public SelectionItem(SelectionControl parent)
            {
                // Parent is set before InitializeComponent, so the row is already added and
                // positioned when its size and anchoring are applied.
                Parent = parent;
                InitializeComponent();
            }

            /// <summary>
            /// MouseHover fires only after the pointer rests on the row, so the highlight appears
            /// after a short delay. Invalidate forces a repaint in the new colours.
            /// </summary>
            protected override void OnMouseHover(EventArgs e)
            {
                isHover = true;
                base.OnMouseHover(e);
                Invalidate ();
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                isHover = false;
                base.OnMouseLeave(e);
                Invalidate();
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                // Only a left-button release selects. Rows that share the same data object select
                // identically.
                if (e.Button == MouseButtons.Left && Parent != null) Parent.SelectedItem = DataItem;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // The same brushes are reused on every paint, with only their colour switched
                // between the hover and normal states.
                if (isHover) foreColorBrush.Color = Parent.hoverTextColor;
                else foreColorBrush.Color = SystemColors.WindowText;
                e.Graphics.DrawString(tDisplayText,
                    Font, foreColorBrush, e.ClipRectangle, DrawingResources.StringFormats.LeftAligned);
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
                if (isHover) backColorBrush.Color = Parent.hoverColor;
                else backColorBrush.Color = SystemColors.Window;
                e.Graphics.FillRectangle(backColorBrush, e.ClipRectangle);
            }

            protected override void Dispose(bool disposing)
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (backColorBrush != null) backColorBrush.Dispose();
                        if (foreColorBrush != null) foreColorBrush.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }

            /// <summary>
            /// Uses the member named by the type's DefaultProperty attribute, considering only the
            /// first match. A property Name holding "Alpha" shows "Alpha", and non-string values go
            /// through ToString. A matched member that is neither a field nor a property yields
            /// null. A missing attribute or member falls back to the object's ToString.
            /// </summary>
            protected virtual string GetDataText()
            {
                if (DataItem != null)
                {
                    Type type = DataItem.GetType();
                    DefaultPropertyAttribute defProp = Attribute.GetCustomAttribute(type, typeof(DefaultPropertyAttribute)) as DefaultPropertyAttribute;
                    if (defProp != null && !string.IsNullOrEmpty(defProp.Name))
                    {
                        MemberInfo[] members = type.GetMember(defProp.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                        object val = null;
                        if (members != null && members.Length > 0)
                        {
                            if (members[0] is FieldInfo)
                            {
                                val = (members[0] as FieldInfo).GetValue (DataItem);
                            }
                            else if (members[0] is PropertyInfo)
                            {
                                val = (members[0] as PropertyInfo).GetValue(DataItem, null);
                            }
                            if (val != null && !(val is string)) return val.ToString();
                            return val as string;
                        }
                    }
                    return DataItem.ToString();
                }
                return string.Empty;
            }

            /// <summary>
            /// The two brushes created here belong to the row and are released in Dispose. Size and
            /// anchoring are set only when a parent exists, which the constructor ensures.
            /// </summary>
            private void InitializeComponent()
            {
                this.backColorBrush = new SolidBrush(SystemColors.Window);
                this.foreColorBrush = new SolidBrush(SystemColors.WindowText);

                if (Parent != null)
                {
                    this.Height = DefaultHeight;
                    this.Width = Parent.Width;
                    this.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                }
            }
        }
    }
}
