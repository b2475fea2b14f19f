/*
 * Stacks EntityAccordion controls vertically inside one bordered virtual control and keeps their
 * positions, widths and the group's height in step. Items added to or removed from Accordions pass
 * through OnGroupsCollectionChanged, which sets or clears each accordion's parent and painter,
 * re-stacks the list and registers or unregisters item relations with the owning EntityDescriptor.
 * When an accordion's height changes, the accordions are re-stacked and the group resized, which
 * in turn rebuilds the clip region and border and raises SizeChanged. Mouse and paint calls are
 * forwarded to every accordion in list order, with separator lines between them and the border
 * drawn last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telremex.Collections;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.Controls
{
    public class EntityAccordionGroup : VirtualControlBase
    {
        private Color _borderColor = Color.FromArgb(0xff, 0xe3, 0xd1, 0x82);
        /// <summary>
        /// Created in InitializeComponents; the BorderColor setter recolours this pen in place
        /// instead of replacing it.
        /// </summary>
        private Pen _borderPen;
        /// <summary>
        /// Kept one pixel smaller than the control in each direction because DrawRectangle with a
        /// one-pixel pen covers Width+1 by Height+1 pixels; a 100-wide group gets a 99-wide
        /// rectangle spanning X through X+99.
        /// </summary>
        private Rectangle _borderRectangle;
        /// <summary>
        /// Exposed through Accordions, so every outside add or remove reaches
        /// OnGroupsCollectionChanged.
        /// </summary>
        private NotifyCollection<EntityAccordion> _groups = new NotifyCollection<EntityAccordion>();
        /// <summary>
        /// Outline that the clip region is built from; rebuilt together with _region by InitRegion.
        /// </summary>
        private GraphicsPath _regionPath;

        /// <summary>
        /// Raised at the end of OnSizeChanged, after the region, border and accordion widths have
        /// been updated.
        /// </summary>
        public event EventHandler<SizeChangedArgs> SizeChanged;

        public IList<EntityAccordion> Accordions => _groups;

        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    _borderPen.Color = value;
                }
            }
        }

        public EntityDescriptor EntityDescriptor
        {
            get
            {
                // Yields null when the parent is not an EntityDescriptor; relation registration is
                // skipped in that case.
                return base.Parent as EntityDescriptor;
            }
            set
            {
                base.Parent = value;
            }
        }

        public GraphicsPath RegionGraphicsPath => _regionPath;

        public EntityAccordionGroup(EntityDescriptor parent)
            : this(parent, null)
        {
        }

        public EntityAccordionGroup(EntityDescriptor parent, IControlPainter painter)
            : base(parent)
        {
            base.ControlPainter = painter;
        }

        /// <summary>
        /// Returns the first accordion whose title matches, ignoring case under invariant culture,
        /// or null if none does.
        /// </summary>
        internal EntityAccordion FindAccordion(string title)
        {
            foreach (EntityAccordion item in _groups)
            {
                if (item.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Like FindAccordion but collects every match in list order; gives an empty array when
        /// nothing matches.
        /// </summary>
        internal EntityAccordion[] FindAccordions(string title)
        {
            List<EntityAccordion> list = new List<EntityAccordion>();
            foreach (EntityAccordion item in _groups)
            {
                if (item.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase))
                {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Region and border follow the new location first, then every accordion is moved under the
        /// new X and Y.
        /// </summary>
        protected override void OnLocationChanged(LocationChangedArgs e)
        {
            InitRegion();
            UpdateBorderLocation();
            ArrangeAccordions();
        }

        /// <summary>
        /// Each accordion receives the event without any hit test here, so each must decide for
        /// itself whether the point concerns it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            foreach (EntityAccordion item in _groups)
            {
                item.MouseDown(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            foreach (EntityAccordion item in _groups)
            {
                item.MouseUp(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            foreach (EntityAccordion item in _groups)
            {
                item.MouseLeave(e);
            }
        }

        protected override void OnPaintTop(Graphics g)
        {
            if (Visible)
            {
                for (int i = 0; i < _groups.Count; i++)
                {
                    _groups[i].PaintTop(g);
                }
            }
        }

        protected override void OnPaint(Graphics g)
        {
            if (!Visible)
            {
                return;
            }

            // Holds the accordion painted last; the separator goes on its Bottom row, which is the
            // one-pixel gap PositionAccordion leaves before the next accordion.
            EntityAccordion entityAccordion = null;
            int num = 0;
            for (int i = 0; i < _groups.Count; i++)
            {
                if (entityAccordion != null)
                {
                    num = entityAccordion.Bottom;
                    g.DrawLine(this._borderPen, X, num, base.Right - 1, num);
                }

                _groups[i].Paint(g);
                entityAccordion = _groups[i];
            }

            // Drawn after the accordions so the border stays on top of their edges.
            this.PaintBorder(g);
        }

        protected override void OnPaintBackground(Graphics g)
        {
            if (Visible)
            {
                for (int i = 0; i < _groups.Count; i++)
                {
                    _groups[i].PaintBackground(g);
                }
            }
        }

        /// <summary>
        /// Unlike the other paint passes, this runs even when the group is hidden.
        /// </summary>
        protected override void OnPaintClear(Graphics g, Color c)
        {
            foreach (EntityAccordion group in _groups)
            {
                group.PaintClear(g, c);
            }
        }

        protected override void OnSizeChanged(SizeChangedArgs e)
        {
            InitRegion();
            UpdateBorderSize();

            // Only width is pushed down to the accordions; the group's height is itself derived
            // from theirs in UpdateHeight.
            if (e.WidthChanged)
            {
                UpdateAccordionWidths();
            }

            if (SizeChanged != null)
            {
                SizeChanged(this, e);
            }
        }

        protected override void SetControlPainter(IControlPainter p)
        {
            base.SetControlPainter(p);
            for (int i = 0; i < _groups.Count; i++)
            {
                // Reads the field the base call just set, so every accordion shares the group's
                // painter.
                _groups[i].ControlPainter = base._controlPainter;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_borderPen != null)
                {
                    _borderPen.Dispose();
                }

                if (_regionPath != null)
                {
                    _regionPath.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        protected override void InitializeComponents()
        {
            // Starts 100 wide and 0 high; the height grows only as accordions are added, and
            // InitRegion does nothing until then.
            _clientRectangle = new Rectangle(0, 0, 100, 0);
            _borderRectangle = new Rectangle(0, 0, 99, 0);
            _groups.CollectionChanged += OnGroupsCollectionChanged;
            _borderPen = new Pen(_borderColor);
            base.InitializeComponents();
        }

        protected override void InitRegion()
        {
            // A zero-sized group gets no new region and keeps any earlier one.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }

            if (_regionPath != null)
            {
                _regionPath.Dispose();
            }

            if (_region != null)
            {
                _region.Dispose();
            }

            _regionPath = new GraphicsPath();
            _regionPath.StartFigure();
            _regionPath.AddRectangle(_clientRectangle);
            _regionPath.CloseFigure();
            _region = new Region(_regionPath);
        }

        private void OnGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first entry of NewItems is set up.
                EntityAccordion entityAccordion = e.NewItems[0] as EntityAccordion;
                if (entityAccordion != null)
                {
                    // Parent and painter are assigned before placement so the accordion is wired
                    // to this group when it is moved and sized.
                    entityAccordion.Parent = this;
                    entityAccordion.ControlPainter = base.ControlPainter;
                    this.PositionAccordion(entityAccordion, e.NewStartingIndex);
                    this.SetAccordionWidth(entityAccordion);
                    // A middle insert pushes all later accordions down, so the whole list is
                    // re-stacked.
                    ArrangeAccordions();
                    entityAccordion.SizeChanged += OnAccordionSizeChanged;
                    foreach (EntityAccordion.ListBoxItem value in entityAccordion.List.Items.Values)
                    {
                        // Only the first entry of each item's _relationsList is registered, and
                        // only when the group belongs to an EntityDescriptor.
                        if (value.HasRelation && EntityDescriptor != null)
                        {
                            EntityDescriptor.RegisterRelation(value._relationsList[0]);
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The removed accordion is already out of _groups, so re-stacking closes its gap
                // before it is detached.
                ArrangeAccordions();
                EntityAccordion entityAccordion2 = e.OldItems[0] as EntityAccordion;
                entityAccordion2.SizeChanged -= OnAccordionSizeChanged;
                entityAccordion2.Parent = null;
                entityAccordion2.ControlPainter = null;
                foreach (EntityAccordion.ListBoxItem value2 in entityAccordion2.List.Items.Values)
                {
                    if (value2.HasRelation && EntityDescriptor != null)
                    {
                        EntityDescriptor.UnregisterRelation(value2._relationsList[0]);
                    }
                }
            }

            // Runs for every action, so the group's height always tracks the current list.
            this.UpdateHeight();
        }

        private void OnAccordionSizeChanged(object sender, SizeChangedArgs e)
        {
            // Width-only changes are ignored because accordion widths are set from this group.
            if (sender is EntityAccordion && e.HeightChanged)
            {
                ArrangeAccordions();
                this.UpdateHeight();
                InitRegion();
            }
        }

        private void UpdateHeight()
        {
            // Each visible accordion adds its height plus one separator row: visible heights 20
            // and 30 give 52. Hidden accordions add nothing, though ArrangeAccordions still
            // positions them.
            int num = 0;
            foreach (EntityAccordion group in _groups)
            {
                if (group.Visible)
                {
                    num += group.Height + 1;
                }
            }

            Height = num;
        }

        private void PaintBorder(Graphics g)
        {
            g.DrawRectangle(_borderPen, _borderRectangle);
        }

        private void UpdateBorderLocation()
        {
            // The border uses the same coordinates as X and Y, so it moves with the group.
            _borderRectangle.X = X;
            _borderRectangle.Y = Y;
        }

        private void UpdateBorderSize()
        {
            _borderRectangle.Height = base.Height - 1;
            _borderRectangle.Width = base.Width - 1;
        }

        private void ArrangeAccordions()
        {
            EntityAccordion entityAccordion = null;
            foreach (EntityAccordion group in _groups)
            {
                this.PositionAccordion(group, entityAccordion);
                entityAccordion = group;
            }
        }

        private void PositionAccordion(EntityAccordion accordion)
        {
            int num = _groups.IndexOf(accordion);
            this.PositionAccordion(accordion, num);
        }

        /// <summary>
        /// Index above 0 puts the accordion one pixel below its predecessor, index 0 puts it at the
        /// group's top, and a negative index, such as IndexOf's -1 for an accordion not in the
        /// list, places it just above the group with its bottom at Y.
        /// </summary>
        private void PositionAccordion(EntityAccordion accordion, int index)
        {
            accordion.X = X;
            if (index > 0)
            {
                EntityAccordion entityAccordion = _groups[index - 1];
                accordion.Y = entityAccordion.Bottom + 1;
            }
            else if (index == 0)
            {
                accordion.Y = Y;
            }
            else
            {
                accordion.Y = Y - accordion.Height;
            }
        }

        /// <summary>
        /// Used when walking the list in order, where the predecessor is already placed, so each
        /// accordion lands one pixel below it.
        /// </summary>
        private void PositionAccordion(EntityAccordion accordion, EntityAccordion previous)
        {
            accordion.X = X;
            if (previous == null)
            {
                accordion.Y = Y;
            }
            else
            {
                accordion.Y = previous.Bottom + 1;
            }
        }

        private void UpdateAccordionWidths()
        {
            foreach (EntityAccordion group in _groups)
            {
                // Accordions span the full width; only the border is drawn one pixel inside.
                group.Width = base.Width;
            }
        }

        private void SetAccordionWidth(EntityAccordion accordion)
        {
            accordion.Width = base.Width;
        }
    }
}
