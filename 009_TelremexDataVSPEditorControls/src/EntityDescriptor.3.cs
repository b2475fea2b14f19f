using System;
using System.Collections.Generic;
using Telremex.Data.VSPEditor.Drawing;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    public partial class EntityDescriptor : VirtualControlBase, ISelectedControl, IRelationControl
    {
        /// <summary>
        /// Gets current relation on location.
        /// </summary>
        /// <param name="name">Name of the accordions to search.</param>
        /// <param name="value">Key of the list item to locate.</param>
        /// <returns></returns>
        internal virtual EntityAccordion.ListBoxItem GetRelationOnLocation(string name, object value)
        {
            EntityAccordion[] groups;
            EntityAccordion.ListBoxItem item;

            if (!string.IsNullOrEmpty(name) && value != null && entityGrid != null)
            {
                // Only the first accordion in the named group whose list holds the key is used;
                // later matches are ignored. Null or empty name, null value or no grid all give
                // null.
                groups = entityGrid.GetAccordions(name);

                if (groups != null)
                {
                    foreach (EntityAccordion group in groups)
                    {
                        if (group.List.Items.ContainsKey(value))
                        {
                            item = group.List.Items[value];
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a relation to current relation collection.
        /// </summary>
        /// <param name="relation">A relation to register.</param>
        internal void RegisterRelation(RelationBase relation)
        {
            // Repeated registration leaves one entry locally, but the diagram is asked to register
            // the relation every time.
            if (!_relations.Contains(relation))
            {
                _relations.Add(relation);
            }

            if (EntityDiagram != null)
            {
                EntityDiagram.Register(relation);
            }
        }

        /// <summary>
        /// Removes current relation from current relation collection.
        /// </summary>
        /// <param name="relation">A relation to unregister.</param>
        internal bool UnregisterRelation(RelationBase relation)
        {
            // Without a diagram the relation is just dropped from the local list.
            if (EntityDiagram == null)
            {
                return _relations.Remove(relation);
            }
            else if (_relations.Contains(relation))
            {
                EntityDiagram.UnRegister(relation);

                // The relation stays in the local list while the diagram still reports it
                // registered, and false is returned.
                if (!relation.Registered)
                {
                    return _relations.Remove(relation);
                }
            }

            // Reached when the relation is not held here, or when the diagram kept it registered.
            return false;
        }

        /// <summary>
        /// Sets entity collapse.
        /// </summary>
        /// <param name="value">Value indicates current entity is collapsed.</param>
        protected virtual void SetCollapse(bool value)
        {
            if (value != _bCollapsed)
            {
                _bCollapsed = value;

                // The grid must be hidden or shown before InitDimensions, which reads its height
                // only when expanded.
                if (_bCollapsed)
                {
                    entityGrid.Hide();
                }
                else
                {
                    entityGrid.Show();
                }

                InitDimensions();
            }
        }

        /// <summary>
        /// Sets current entity's border color.
        /// </summary>
        /// <param name="c">Border color of current entity.</param>
        protected virtual void SetBorderColor(Color c)
        {
            if (_borderColor != c)
            {
                _borderColor = c;
                _borderPen.Color = c;
            }
        }

        /// <summary>
        /// Sets current entity is selected or actived.
        /// </summary>
        /// <param name="value">Value indicates current entity is selected or actived.</param>
        protected virtual void SetSelected(bool value)
        {
            if (value != _bSelected)
            {
                // The editor's selection manager is told first, so it learns of the new selection
                // before this entity's state changes; deselecting does not notify it.
                if (value && RootControl is Editor)
                {
                    ((Editor)RootControl).SelectedControlManager.SelectedControl = this;
                }

                _bSelected = value;

                // Path and region are rebuilt because the selected state changes the outline that
                // is drawn and hit-tested.
                InitPath();
                InitRegion();
                Invalidate();
            }
        }

        internal virtual void UpdateX(int X)
        {
            int x;
            if (!region.X.Equals(X))
            {
                x = region.X;
                region.X = X;

                // The shadow keeps a fixed offset from the box: with X = 100 and a range of 4 it
                // starts at 104.
                _shadowRectangle.X = X + _shadowRange;

                // The args carry the old and new X; the Y pair stays zero because only X moved.
                OnEntityLocationChanged(new LocationChangedArgs(LocationChangedType.X, x, X, 0, 0));
            }
        }

        internal virtual void UpdateY(int Y)
        {
            int y;
            if (!region.Y.Equals(Y))
            {
                y = region.Y;
                region.Y = Y;

                _shadowRectangle.Y = Y + _shadowRange;

                OnEntityLocationChanged(new LocationChangedArgs(LocationChangedType.Y, 0, 0, y, Y));
            }
        }

        internal virtual void UpdateHeight(int Height)
        {
            int height;
            if (!region.Height.Equals(Height))
            {
                height = region.Height;
                region.Height = Height;

                // The shadow takes the box size unchanged; only its location is offset.
                _shadowRectangle.Height = Height;

                // Height values go in the first pair and width values stay zero; UpdateWidth uses
                // the second pair.
                OnEntitySizeChanged(new SizeChangedArgs(SizeChangedType.Height, height, Height, 0, 0));
            }
        }

        internal virtual void UpdateWidth(int Width)
        {
            int width;
            if (!region.Width.Equals(Width))
            {
                width = region.Width;
                region.Width = Width;

                _shadowRectangle.Width = Width;

                OnEntitySizeChanged(new SizeChangedArgs(SizeChangedType.Width, 0, 0, width, Width));
            }
        }

        protected virtual void OnEntityLocationChanged(LocationChangedArgs e)
        {
            InitPath();
            InitText();
            InitRegion();
            InitConnectors();
            InitAdorners();
            InitImages();
            InitShadows();
            InitGraphics();
            InitMarkers();
            InitLocations();

            // Subscribers are called only after every derived layout piece has been rebuilt, so
            // they see consistent geometry.
            if (_entityLocationChanged != null)
            {
                _entityLocationChanged(this, e);
            }
        }

        protected virtual void OnEntitySizeChanged(SizeChangedArgs e)
        {
            InitPath();
            InitText();
            InitRegion();
            InitConnectors();
            InitAdorners();
            InitMarkers();

            // Icons, anchors, header and footer are rebuilt only on width changes; a height change
            // rebuilds only the graphics. A change flagged as both takes the width branch alone.
            if (e.WidthChanged)
            {
                InitIcons();
                InitAnchors();
                InitHeaderAndFooter();
            }
            else if (e.HeightChanged)
            {
                InitGraphics();
            }

            if (_entitySizeChanged != null)
            {
                _entitySizeChanged(this, e);
            }
        }

        internal void InitDimensions()
        {
            if (_bCollapsed)
            {
                // Collapsed, the box is just header plus footer: a 20 high header and 10 high
                // footer give 30.
                CalculatedHeight = _header.Height + _footer.Height;
            }
            else
            {
                CalculatedHeight = _header.Height + entityGrid.Height + _footer.Height;
            }
        }

        protected virtual void DrawBorder(System.Drawing.Graphics g)
        {
            g.DrawPath(_borderPen, _borderPath);
        }

        protected virtual void DrawConnector(System.Drawing.Graphics g)
        {
            // The collapse icon is drawn for an ending relation and the expand icon for a starting
            // one; both may show.
            if (EndRelation)
            {
                g.DrawImage(_collapseIcon, _icon);
            }

            if (StartRelation)
            {
                g.DrawImage(_expandIcon, _iconCollapse);
            }
        }

        protected virtual void DrawSelectedMarker(System.Drawing.Graphics g)
        {
            g.DrawRectangle(_markerPen, _iconMovePoint);
            g.FillRectangle(_mainBrush, _anchorLeftTop);
            g.FillRectangle(_shadowBrush, _anchorRightBottom);
        }
    }
}
