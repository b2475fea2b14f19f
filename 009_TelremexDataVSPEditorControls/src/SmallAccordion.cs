/*
 * Implements one collapsible section of an accordion: a panel holding a header docked at the top
 * and a tree view placed under it. Its height is always recomputed from those two children, header
 * alone when collapsed and header plus tree when expanded. Each height change raises the panel's
 * SizeChanged, which the owning SmallAccordionGroup uses to restack the sections below it.
 * Read-only and focus state are pushed down to the header and tree, while width limits and the
 * editor reference travel up through the parent group.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Telremex.Data.VSPEditor.Controls
{
    public class SmallAccordion : Panel
    {
        protected bool _readOnly;
        private bool _collapsed;
        /// <summary>
        /// Stays 0 until set; the parent group takes the largest value over all its sections as its
        /// own minimum width.
        /// </summary>
        private int _maximumWidth=0;
        protected SmallAccordionHeader _header;
        protected SmallAccordionTreeView _treeView;

        public string HeadTitle
        {
            get { return _header.Title; }
            set { _header.Title = value; }
        }

        public bool AttachToSelectedCtrlMngr = true;

        private bool _containerInFocus = true;
        public bool ContainerInFocus
        {
            get
            {
                return _containerInFocus;
            }
            set
            {
                // Only a real change repaints the panel and header, so setting the same value
                // again costs nothing.
                if (_containerInFocus != value)
                {
                    _containerInFocus = value;
                    this.Invalidate();
                    Header.Invalidate();
                }
            }
        }

        public bool Collapse
        {
            get { return _collapsed; }
            set { SetCollapse(value); }
        }

        public SmallAccordionHeader Header
        {
            get { return _header; }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                // The header and tree view are only told when the value actually changes.
                if (_readOnly != value)
                {
                    _readOnly = value;
                    _header.TellReadOnlyChanged();
                    _treeView.TellReadOnlyChanged();
                }
            }
        }

        public SmallAccordionTreeView TreeView
        {
            get { return _treeView; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]  
        [Browsable(false)]
        public new SmallAccordionGroup Parent
        {
            // Yields null whenever the control sits in anything other than a SmallAccordionGroup,
            // so Manager returns null and MaximumWidth skips the group recalculation.
            get { return base.Parent as SmallAccordionGroup; }
            set { base.Parent = value; }
        }

        internal int MaximumWidth
        {
            get { return _maximumWidth; }
            set
            {
                if (_maximumWidth != value)
                {
                    _maximumWidth = value;
                    // A changed width makes the group rescan every section and reset its minimum
                    // width.
                    if (Parent != null)
                    {
                        Parent.CalculateMaxWidth();
                    }
                }
            }
        }

        internal Editor Manager
        {
            get
            {
                if (Parent != null)
                    return Parent.Manager;
                return null;
            }
        }

        public SmallAccordion()
            : this(null)
        { }

        /// <summary>
        /// Children are created with a back-reference to this section, the tree is placed and the
        /// height fixed before the control is added to g, so the group's OnControlAdded stacks it
        /// using its final height.
        /// </summary>
        public SmallAccordion(SmallAccordionGroup g)
        {
            _header = new SmallAccordionHeader(this);
            _treeView = new SmallAccordionTreeView(this);

            this.BorderStyle = BorderStyle.None;
            this.AutoScroll = false;

            _header.Dock = DockStyle.Top;
            _header.Location = new Point(0, 0);
            _header.Width = this.Width;

            _treeView.Width = this.Width;
            LayoutContent();

            FixHeaderTitle();
            if (g != null)
            {
                g.Controls.Add(this);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            _treeView.Width = this.ClientRectangle.Width;       //确保所有节点区域宽度一致
        }

        /// <summary>
        /// Virtual so subclasses can change the collapse behaviour; the height change made by
        /// FixHeaderTitle is what lets the group move later sections up or down.
        /// </summary>
        protected virtual void SetCollapse(bool value)
        {
            if (value != _collapsed)
            {
                _collapsed = value;
                if (_collapsed)
                {
                    _treeView.Hide();
                }
                else
                {
                    _treeView.Show();
                }
                FixHeaderTitle();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Example: header 20 px, tree 100 px gives 120 when expanded and 20 when collapsed; the
        /// tree's own height is not changed, only hidden.
        /// </summary>
        internal void FixHeaderTitle()
        {
            if (_collapsed)
            {
                this.Height = _header.Height;
                return;
            }

            this.Height =_header.Height + _treeView.Height;
        }

        private void LayoutContent()
        {
            // The tree starts one pixel below the header, leaving a gap between them.
            _treeView.Location = new Point(0, _header.Height + 1);
        }
    }
}
