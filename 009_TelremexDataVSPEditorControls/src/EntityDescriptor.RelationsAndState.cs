/*
 * Keeps an entity box's relation list, collapse, selection and border state, and its position and
 * size in step with everything drawn from them. UpdateX, UpdateY, UpdateWidth and UpdateHeight
 * move the client rectangle and its shadow, then call the location or size handler. That handler
 * rebuilds the header, accordion group, region, footer, clock, markers and connectors before
 * raising the public event. SetCollapse reaches the same size path through InitDimensions.
 * Relations live in relationListAssociated and are mirrored into EntityDiagram whenever one is
 * attached.
 */
using System;
using System.Collections.Generic;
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

            // Returns null at once when the name is empty, the key is null or there is no
            // accordion group.
            if (!string.IsNullOrEmpty(name) && value != null && accordionGroup != null)
            {
                groups = accordionGroup.FindAccordions(name);

                if (groups != null)
                {
                    // Groups are tried in the order FindAccordions returns them, and the first
                    // match wins. Within a group, a direct key hit is tried before the text match.
                    foreach (EntityAccordion group in groups)
                    {
                        if (group.List.Items.ContainsKey(value))
                        {
                            item = group.List.Items[value];
                            return item;
                        }
                        // Items are keyed by their data object (a model Column), while a relation
                        // names its key column by text: the item showing that text is the one.
                        foreach (EntityAccordion.ListBoxItem i in group.List.Items.Values)
                        {
                            if (i.Text == value as string)
                            {
                                return i;
                            }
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
            // The local list stays free of duplicates, but the diagram is asked to register the
            // relation even when it was already listed.
            if (!relationListAssociated.Contains(relation))
            {
                relationListAssociated.Add(relation);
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
            // With no diagram, only the local list is changed, and the result of Remove is
            // returned.
            if (EntityDiagram == null)
            {
                return relationListAssociated.Remove(relation);
            }
            else if (relationListAssociated.Contains(relation))
            {
                EntityDiagram.UnRegister(relation);

                // The local entry is dropped only if the diagram cleared Registered. Otherwise it
                // is kept and false is returned, as it also is when the relation was never listed.
                if (!relation.Registered)
                {
                    return relationListAssociated.Remove(relation);
                }
            }

            return false;
        }

        /// <summary>
        /// Sets entity collapse.
        /// </summary>
        /// <param name="value">Value indicates current entity is collapsed.</param>
        protected virtual void SetCollapse(bool value)
        {
            // Nothing happens when the state is unchanged, so no layout pass is run.
            if (value != isCollapsed)
            {
                isCollapsed = value;

                if (isCollapsed)
                {
                    accordionGroup.Hide();
                }
                else
                {
                    accordionGroup.Show();
                }

                // InitDimensions goes through UpdateHeight, so a collapse or expand raises
                // EntitySizeChanged only when the height really changes.
                InitDimensions();
            }
        }

        /// <summary>
        /// Sets current entity's border color.
        /// </summary>
        /// <param name="c">Border color of current entity.</param>
        protected virtual void SetBorderColor(Color c)
        {
            if (borderColor != c)
            {
                borderColor = c;
                // DrawBorder strokes with borderPen, so the pen must carry the new color or the
                // border keeps its old one.
                borderPen.Color = c;
            }
        }

        /// <summary>
        /// Sets current entity is selected or actived.
        /// </summary>
        /// <param name="value">Value indicates current entity is selected or actived.</param>
        protected virtual void SetSelected(bool value)
        {
            if (value != isSelected)
            {
                // Only selecting, not deselecting, tells the editor's SelectedControlManager, and
                // only when the root control is an Editor. The flag itself is set afterwards.
                if (value && RootControl is Editor)
                {
                    ((Editor)RootControl).SelectedControlManager.SelectedControl = this;
                }

                isSelected = value;

                // The header and region are rebuilt and a repaint is requested so the new
                // selection state is drawn.
                InitHeader();
                InitRegion();
                Invalidate();
            }
        }

        internal virtual void UpdateX(int X)
        {
            int x;
            // An unchanged coordinate raises no event and runs no layout.
            if (!_clientRectangle.X.Equals(X))
            {
                x = _clientRectangle.X;
                _clientRectangle.X = X;

                // The shadow sits _shadowRange further along; for example, X = 100 with a range of
                // 4 puts the shadow at 104.
                _shadowRectangle.X = X + _shadowRange;

                // The args carry the old and new X in the X slots and zeros in the Y slots.
                OnEntityLocationChanged(new LocationChangedArgs(LocationChangedType.X, x, X, 0, 0));
            }
        }

        internal virtual void UpdateY(int Y)
        {
            int y;
            if (!_clientRectangle.Y.Equals(Y))
            {
                y = _clientRectangle.Y;
                _clientRectangle.Y = Y;

                _shadowRectangle.Y = Y + _shadowRange;

                OnEntityLocationChanged(new LocationChangedArgs(LocationChangedType.Y, 0, 0, y, Y));
            }
        }

        internal virtual void UpdateHeight(int Height)
        {
            int height;
            if (!_clientRectangle.Height.Equals(Height))
            {
                height = _clientRectangle.Height;
                _clientRectangle.Height = Height;

                // The shadow copies the size with no offset; only its position is shifted.
                _shadowRectangle.Height = Height;

                OnEntitySizeChanged(new SizeChangedArgs(SizeChangedType.Height, height, Height, 0, 0));
            }
        }

        internal virtual void UpdateWidth(int Width)
        {
            int width;
            if (!_clientRectangle.Width.Equals(Width))
            {
                width = _clientRectangle.Width;
                _clientRectangle.Width = Width;

                _shadowRectangle.Width = Width;

                // The width pair goes in the last two slots, which mirrors UpdateHeight.
                OnEntitySizeChanged(new SizeChangedArgs(SizeChangedType.Width, 0, 0, width, Width));
            }
        }

        protected virtual void OnEntityLocationChanged(LocationChangedArgs e)
        {
            InitHeader();
            InitAccordionGroup();
            InitRegion();
            InitFooter();
            InitClock();
            // Only a move updates the connector rectangles and the attached relations; a resize
            // does not.
            UpdateLeftConnectorRectangle();
            UpdateRightConnectorRectangle();
            UpdateVerticalLayout();
            UpdateSelectedMarkers();
            UpdateRelations();

            // The event fires after every layout step, so subscribers see the new geometry.
            if (EntityLocationChanged != null)
            {
                EntityLocationChanged(this, e);
            }
        }

        protected virtual void OnEntitySizeChanged(SizeChangedArgs e)
        {
            InitHeader();
            InitAccordionGroup();
            InitRegion();
            InitFooter();
            InitClock();
            UpdateSelectedMarkers();

            // Width is checked first, so the height branch runs only when the width did not
            // change. Each Update method changes only one dimension per call.
            if (e.WidthChanged)
            {
                UpdateHorizontalLayout();
                UpdateLeftConnectorPoint();
                UpdateRightConnectorPoint();
            }
            else if (e.HeightChanged)
            {
                UpdateVerticalLayout();
            }

            if (EntitySizeChanged != null)
            {
                EntitySizeChanged(this, e);
            }
        }

        internal void InitDimensions()
        {
            // A collapsed entity is the header plus the footer; for example, 24 + 8 = 32.
            // Expanded, the accordion height is added, so with 120 it is 152.
            if (isCollapsed)
            {
                UpdateHeight(header.Height + footer.Height);
            }
            else
            {
                UpdateHeight(header.Height + accordionGroup.Height + footer.Height);
            }
        }

        protected virtual void DrawBorder(System.Drawing.Graphics g)
        {
            g.DrawPath(borderPen, outlinePath);
        }

        protected virtual void DrawConnector(System.Drawing.Graphics g)
        {
            // Each side is drawn only when its flag allows: the left connector uses collapseImage
            // and the right one expandImage.
            if (CanAddLeftConnPoints)
            {
                g.DrawImage(collapseImage, leftConnectorRectangle);
            }

            if (CanAddRightConnPoints)
            {
                g.DrawImage(expandImage, rightConnectorRectangle);
            }
        }

        protected virtual void DrawSelectedMarker(System.Drawing.Graphics g)
        {
            // The move icon is outlined, and the two anchor squares are filled with the main and
            // shadow brushes.
            g.DrawRectangle(_markerPen, _iconMovePoint);
            g.FillRectangle(_mainBrush, _anchorLeftTop);
            g.FillRectangle(_shadowBrush, _anchorRightBottom);
        }
    }
}
