/*
 * Stacks SmallAccordion sections vertically in the order they are added, each one directly under
 * the previous one and as wide as the group. The group's height is kept equal to the sum of its
 * sections' heights. Adding, removing or resizing a section restacks that section and every later
 * one, then resizes the group, which in turn toggles scrolling on a containing panel. The group
 * also derives its minimum width from the sections and pushes the editor's read-only flag down to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;


namespace Telremex.Data.VSPEditor.Controls
{
    public class SmallAccordionGroup : Panel
    {
        /// <summary>
        /// Always the last entry of _list, or null when empty; a newly added section is placed
        /// under it.
        /// </summary>
        private SmallAccordion _lastAccordion;
        private List<SmallAccordion> _list;
        /// <summary>
        /// Despite its name, this holds the largest section MaximumWidth and is used as the group's
        /// minimum width.
        /// </summary>
        private int _minHeight;

        internal Editor Manager
        {
            get
            {
                // The editor is expected four levels up when the direct parent is a Panel; any
                // other parent gives null.
                if (this.Parent is Panel)
                    return Parent.Parent.Parent.Parent as Editor;
                else
                    return null;
            }
        }


        public IList<SmallAccordion> Accordions
        {
            get { return _list; }
        }

        public SmallAccordionGroup()
        {
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.None;
            this.AutoScroll = false;
            _list = new List<SmallAccordion>();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is SmallAccordion)
            {
                SmallAccordion acc = e.Control as SmallAccordion;
                // List order is stacking order.
                _list.Add(acc);
                LayoutAccordion(_lastAccordion, acc);
                ResizeAccordionGroup();
                _lastAccordion = acc;
                // Subscribed only after the first layout, so later collapses or expands of this
                // section restack the sections below it.
                acc.SizeChanged += new EventHandler(acc_SizeChanged);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is SmallAccordion)
            {
                SmallAccordion acc = e.Control as SmallAccordion;
                int idx = _list.IndexOf(acc);
                if (idx > -1 && idx < _list.Count)
                {
                    _list.RemoveAt(idx);
                    _lastAccordion = _list.Count > 0 ? _list[_list.Count - 1] : null;
                    // Restacks from the removed index. Example: heights 20, 50, 20 at y 0, 20, 70;
                    // removing the middle one moves the last to y 20.
                    LayoutAccordions(idx);
                    ResizeAccordionGroup();
                }
                // The handler is detached even if the control was not found in the list.
                acc.SizeChanged -= new EventHandler(acc_SizeChanged);
            }
        }

        private void acc_SizeChanged(object sender, EventArgs e)
        {
            if (sender is SmallAccordion)
            {
                SmallAccordion acc = sender as SmallAccordion;
                int idx = _list.IndexOf(acc);
                if (idx > -1 && idx < _list.Count)
                {
                    // Only this section and the ones after it move. Example: section 0 collapses
                    // from 70 to 20, so section 1 moves from y 70 to y 20.
                    LayoutAccordions(idx);
                    ResizeAccordionGroup();
                }
            }
        }


        /// <summary>
        /// 布局栏
        /// </summary>
        private void LayoutAccordions(int startIdx)
        {
            if (startIdx < 0 || startIdx >= _list.Count)
                return;
            SmallAccordion previous = null;
            // Each section is placed from its predecessor, which is already at its final position
            // in this pass or was left untouched before startIdx.
            for (int i = startIdx; i < _list.Count; i++)
            {
                if (i > 0)
                    previous = _list[i - 1];
                else
                    previous = null;
                LayoutAccordion(previous, _list[i]);
            }
        }
        /// <summary>
        /// 布局栏
        /// </summary>
        private void LayoutAccordion(SmallAccordion prev, SmallAccordion current)
        {
            if (prev == null)
                current.Location = new Point(0, 0);
            else
                current.Location = new Point(0, prev.Location.Y + prev.Height);
            // Every section is kept as wide as the group.
            current.Width = this.Width;
        }

        /// <summary>
        /// 依栏数和每栏的位置而变化
        /// </summary>
        internal void ResizeAccordionGroup()
        {
            // Example: sections of height 20, 120 and 20 give a group height of 160.
            int h = 0;
            foreach (SmallAccordion acc in _list)
            {
                h += acc.Height;
            }

            // Setting Height only on a real change avoids raising SizeChanged again for nothing.
            if (this.Height != h)
                this.Height = h;
        }

        /// <summary>
        /// 宽度和高度有任一变化时触发事件
        /// </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
        }

        /// <summary>
        /// 宽度变化时触发
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            foreach (SmallAccordion acc in _list)
            {
                acc.Width = this.ClientRectangle.Width;
            }

            if (this.Parent is Panel)
            {
                Panel p = this.Parent as Panel;
                // Scrollbars on the containing panel appear only while the group is wider or
                // taller than that panel.
                p.AutoScroll = (p.Width < this.Width || p.Height < this.Height);
            }
        }

        internal void CalculateMaxWidth()
        {
            _minHeight = 0;
            foreach (SmallAccordion acc in _list)
            {
                if (_minHeight < acc.MaximumWidth)
                    _minHeight = acc.MaximumWidth;
            }

            // The height part of the minimum is fixed at 20; only the width follows the sections.
            this.MinimumSize = new Size(_minHeight, 20);
        }

        /// <summary>
        /// 将只读属性变化通知栏组件
        /// </summary>
        protected internal void TellReadOnlyChanged()
        {
            foreach (SmallAccordion acc in _list)
            {
                // Needs a non-null Manager; each section only notifies its header and tree if the
                // value differs.
                acc.ReadOnly = Manager.ReadOnly;
            }
        }
    }
}
