/*
 * Provides a header strip for a SmallAccordion: it paints a bordered background, an arrow image
 * and a title, and toggles the accordion's collapsed state when the left mouse button is released
 * over the arrow area. The collapsed state is stored on the parent accordion, not here, so the
 * header must be a child of a SmallAccordion for Collapse to work. The parent calls
 * TellReadOnlyChanged to hide or restore the menu remembered by the ContextMenuStrip setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls
{
    public class SmallAccordionHeader : Panel
    {
        /// <summary>
        /// Keeps the last menu assigned through ContextMenuStrip, even while base.ContextMenuStrip
        /// is cleared for read-only mode.
        /// </summary>
        protected internal ContextMenuStrip _contextMenuStrip;
        private Image _collapseImage;
        private Image _expandedImage;
        private bool _drawBorder;
        /// <summary>
        /// One pixel smaller than the control so DrawRectangle's right and bottom edges stay
        /// visible; OnResize recomputes it.
        /// </summary>
        private Rectangle _innerRectangle;

        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return base.ContextMenuStrip;
            }
            set
            {
                // remember ContextMenuStrip so it can be restored later when ReadOnly changes
                this._contextMenuStrip = base.ContextMenuStrip = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this accordion header is in collapse mode or in normal mode.</summary>
        public bool Collapse
        {
            get
            {
                // Requires a SmallAccordion parent, since Parent is null otherwise.
                return Parent.Collapse;
            }
            set
            {
                Parent.Collapse = value;

                // Repaint so the arrow image matches the new state.
                Invalidate();
            }
        }

        public SmallAccordion Parent
        {
            get
            {
                // Yields null when the container is not a SmallAccordion.
                return base.Parent as SmallAccordion;
            }
        }

        public string Title
        {
            get;
            set;
        }

        public SmallAccordionHeader() : this(null)
        {
        }

        private Color _borderColor = DrawingResources.Colors.HighlightBorder;
        private int _rndOffsetY = 2;
        private int _rndOffsetX = 2;

        public SmallAccordionHeader(SmallAccordion parent)
        {
            Initialize();

            // Adding the header to parent.Controls sets the container that Parent and Collapse
            // read.
            if (parent!=null)
                parent.Controls.Add(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.FillRectangle(new SolidBrush(BackColor), e.ClipRectangle);

            DrawBorder(e.Graphics);

            // A collapsed accordion shows the expanded image; without a parent the collapse image
            // is drawn.
            if (Parent!=null && Parent.Collapse)
                e.Graphics.DrawImage(_expandedImage, _rndOffsetX, _rndOffsetY);
            else
                e.Graphics.DrawImage(_collapseImage, _rndOffsetX, _rndOffsetY);

            // The title starts 17 px right of the arrow (x = 19) and at y = -1.
            e.Graphics.DrawString(Title, this.Font, new SolidBrush(ForeColor), _rndOffsetX + 17, _rndOffsetY - 3);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // A left-button release at (10, 5) toggles the state; one at (20, 5) does not.
            if (e.Button==MouseButtons.Left && IsOnIcon(e.X,e.Y))
            {
                Collapse = !Collapse;
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            _innerRectangle = new Rectangle(0, 0, Width - 1, Height - 1);
        }

        /// <summary>Tells accordion header that ReadOnly may changed.</summary>
        protected internal void TellReadOnlyChanged()
        {
            // With no parent or no remembered menu there is nothing to hide or restore.
            if (Parent==null || this._contextMenuStrip==null)
                return;

            if (Parent.ReadOnly)
            {
                base.ContextMenuStrip = null;
            }
            else
            {
                base.ContextMenuStrip = _contextMenuStrip;
            }
        }

        private void DrawBorder(Graphics g)
        {
            Pen p = new Pen(_borderColor);

            g.DrawRectangle(p,_innerRectangle);
        }

        private void Initialize()
        {
            BorderStyle = BorderStyle.None;
            this.BackColor = DrawingResources.Colors.HighlightLight;
            this.ForeColor = Color.White;
            this.Height = 15;
            // Uses the width at construction; OnResize updates it once the real size is set.
            _innerRectangle = new Rectangle(0, 0, Width - 1, Height - 1);
            this.Font = new Font(Font.FontFamily, 12f, GraphicsUnit.Pixel);

            // arrow
            this._collapseImage = Resources.Collapse_Sign_Open;
            this._expandedImage = Resources.Collapse_Sign_Close;
        }

        private bool IsOnIcon(int x, int y)
        {
            // Strict bounds, so only x from 1 to 16 and y from 1 to Height - 1 count as the icon.
            return x > 0 && y > 0 && x < 17 && y < this.Height;
        }
    }
}
