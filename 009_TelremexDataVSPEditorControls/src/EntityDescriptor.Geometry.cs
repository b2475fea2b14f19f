/*
 * Lays out an entity box by computing its header, primary key and column rectangles, caption
 * rectangles, selection bounding, side anchors, rounded outline and shadow paths, and the pens and
 * gradient brushes used to draw them. Every value comes from the control's own position and size
 * and is written into private fields shared across the partial class. Several methods read
 * rectangles that others set: the primary key rectangle hangs from the header's bottom, the
 * columns rectangle hangs from whichever of those two is shown, and the anchor brushes copy the
 * anchor rectangles. Paths and brushes are disposed and rebuilt on each call, while pens are
 * created once and then recolored.
 */
namespace Telremex.Data.VSPEditor.Controls
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Telremex.Data.VSPEditor;

    public partial class EntityDescriptor : VirtualControlBase, ISelectedControl, IRelationControl
    {
        /// <summary>
        /// Only positions are set here; sizes are left as they are. With Y = 100 the delete button
        /// sits at Y 110 and the property button at Y 123, both 9 pixels left of X. The mark
        /// rectangle starts at Right, and the text rectangle begins one pixel inside the mark's
        /// right edge.
        /// </summary>
        private void PlaceCaptionRectangles()
        {
            int captionHeight = this.Y + 10;
            int captionSeperator = captionHeight + 13;
            this._deleteButtonRectangle.X = this.X - 9;
            this._deleteButtonRectangle.Y = captionHeight;
            this._propertyButtonRectangle.X = this._deleteButtonRectangle.X;
            this._propertyButtonRectangle.Y = captionSeperator;
            this._propertyButtonMarkRectangle.X = this.Right;
            this._propertyButtonMarkRectangle.Y = captionHeight;
            this._textRectangle.X = this._propertyButtonMarkRectangle.Right - 1;
            this._textRectangle.Y = captionSeperator;
        }

        private void PlaceHeaderRectangle()
        {
            this._headerRectangle.X = this.Left;
            this._headerRectangle.Y = this.Top;
        }

        private void SizeHeaderRectangle()
        {
            this._headerRectangle.Width = this.Width;
        }

        /// <summary>
        /// Reads the header's Bottom, so the header must already be placed and sized in height. The
        /// rectangle is inset one pixel on each side: X is Left + 1 and the width is Width - 2.
        /// </summary>
        private void PlacePrimaryKeyRectangle()
        {
            this._primaryKeyRectangle.X = this.Left + 1;
            this._primaryKeyRectangle.Y = this._headerRectangle.Bottom;
        }

        private void SizePrimaryKeyRectangle()
        {
            this._primaryKeyRectangle.Width = this.Width - 2;
        }

        /// <summary>
        /// When the primary key is hidden, the columns start right under the header. Otherwise they
        /// start under the primary key rectangle, so that rectangle has to be placed first.
        /// </summary>
        private void PlaceColumnsRectangle()
        {
            this._columnsRectangle.X = this.Left;
            if (this._hidePrimaryKey)
            {
                this._columnsRectangle.Y = this._headerRectangle.Bottom;
                return;
            }

            this._columnsRectangle.Y = this._primaryKeyRectangle.Bottom;
        }

        private void SizeColumnsRectangle()
        {
            this._columnsRectangle.Width = this.Width;
        }

        private void InitializeBounding()
        {
            // The outer box starts 3 pixels left of and above the control, and its width is Width
            // + 5, so it reaches 2 pixels past Right. With Left 50 and Width 100 it spans X 47 to
            // 152. The inner box has the same size, shifted one pixel right and down.
            this._outerBoundingRectangle.X = this.Left - 3;
            this._outerBoundingRectangle.Y = this.Top - 3;
            this._outerBoundingRectangle.Width = this.Width + 5;
            this._outerBoundingRectangle.Height = this.Height + 5;
            this._innerBoundingRectangle.X = this.Left - 2;
            this._innerBoundingRectangle.Y = this.Top - 2;
            this._innerBoundingRectangle.Width = this.Width + 5;
            this._innerBoundingRectangle.Height = this.Height + 5;

            // This centers the 20-pixel anchors vertically on the outer box, using integer
            // division. With Top 100 and Height 60, the outer Y is 97 and the height is 65, so
            // anchorY = 97 + 45 / 2 = 119.
            int anchorY = this._outerBoundingRectangle.Y + (this._outerBoundingRectangle.Height - 20) / 2;
            // The left anchor is 5 pixels wide and ends exactly at Left, while the right anchor
            // starts at Right. Each shadow is the same rectangle shifted one pixel right and down.
            this._leftAnchorRectangle.X = this.Left - 5;
            this._leftAnchorRectangle.Y = anchorY;
            this._leftAnchorRectangle.Width = 5;
            this._leftAnchorRectangle.Height = 20;
            this._leftAnchorShadowRectangle.X = this._leftAnchorRectangle.X + 1;
            this._leftAnchorShadowRectangle.Y = anchorY + 1;
            this._leftAnchorShadowRectangle.Width = 5;
            this._leftAnchorShadowRectangle.Height = 20;
            this._rightAnchorRectangle.X = this.Right;
            this._rightAnchorRectangle.Y = anchorY;
            this._rightAnchorRectangle.Width = 5;
            this._rightAnchorRectangle.Height = 20;
            this._rightAnchorShadowRectangle.X = this._rightAnchorRectangle.X + 1;
            this._rightAnchorShadowRectangle.Y = anchorY + 1;
            this._rightAnchorShadowRectangle.Width = 5;
            this._rightAnchorShadowRectangle.Height = 20;
        }

        private void InitializeRoundRectangle()
        {
            // Disposes the previous path before rebuilding it, so repeated layouts release its
            // native resources.
            if (this._roundRectanglePath != null)
            {
                this._roundRectanglePath.Dispose();
            }

            this._roundRectanglePath = new GraphicsPath();
            this._roundRectanglePath.StartFigure();
            // The four 90-degree arcs run clockwise from the top-left corner. AddArc joins each
            // arc to the one before with a straight side, and CloseFigure adds the last, left
            // side.
            this._roundRectanglePath.AddArc(this.GetTopLeftArcRect(this._cornerRadius), 180.0f, 90);
            this._roundRectanglePath.AddArc(this.GetTopRightArcRect(this._cornerRadius), 270.0f, 90);
            this._roundRectanglePath.AddArc(this.GetBottomRightArcRect(this._cornerRadius), 0.0f, 90);
            this._roundRectanglePath.AddArc(this.GetBottomLeftArcRect(this._cornerRadius), 90.0f, 90);
            this._roundRectanglePath.CloseFigure();
        }

        private void InitializeShadowRoundRectangle()
        {
            // Without shadowing, the shadow rectangle matches the client rectangle. With
            // shadowing, it keeps the control's size and moves down and right by _shadowRange.
            if (!this.UseShadowing)
            {
                this._shadowRectangle = this._clientRectangle;
            }
            else
            {
                this._shadowRectangle.X = this.X + this._shadowRange;
                this._shadowRectangle.Y = this.Y + this._shadowRange;
                this._shadowRectangle.Width = this.Width;
                this._shadowRectangle.Height = this.Height;
            }

            if (this._shadowRoundRectanglePath != null)
            {
                this._shadowRoundRectanglePath.Dispose();
            }

            this._shadowRoundRectanglePath = new GraphicsPath();
            this._shadowRoundRectanglePath.StartFigure();
            this._shadowRoundRectanglePath.AddArc(this.GetShadowTopLeftRect(this._cornerRadius), 180.0f, 90);
            this._shadowRoundRectanglePath.AddArc(this.GetShadowTopRightRect(this._cornerRadius), 270.0f, 90);
            this._shadowRoundRectanglePath.AddArc(this.GetShadowBottomRightRect(this._cornerRadius), 0.0f, 90);
            this._shadowRoundRectanglePath.AddArc(this.GetShadowBottomLeftRect(this._cornerRadius), 90.0f, 90);
            this._shadowRoundRectanglePath.CloseFigure();
        }

        private void InitializeBorderPen()
        {
            // The pen is created only once; later calls just change its color, so the same Pen
            // object is reused.
            if (this.borderPen == null)
            {
                this.borderPen = new Pen(this.borderColor, 1f);
            }
            else
            {
                this.borderPen.Color = this.borderColor;
            }

            this.borderPen.Alignment = PenAlignment.Center;
        }

        private void InitializeAnchorBrushes()
        {
            if (this._leftAnchorBrush != null)
            {
                this._leftAnchorBrush.Dispose();
            }

            // LinearGradientBrush copies the rectangle when it is created, so these brushes must
            // be rebuilt after InitializeBounding moves the anchors. An angle of 0 runs the
            // gradient left to right across the 5-pixel width.
            this._leftAnchorBrush = new LinearGradientBrush(this._leftAnchorRectangle, this._anchorStartColor, this._anchorEndColor, 0f);

            if (this._rightAnchorBrush != null)
            {
                this._rightAnchorBrush.Dispose();
            }

            this._rightAnchorBrush = new LinearGradientBrush(this._rightAnchorRectangle, this._anchorStartColor, this._anchorEndColor, 0f);
        }

        private void InitializeCatalogPen()
        {
            if (this._catalogPen == null)
            {
                this._catalogPen = new Pen(this._catalogColor, 1f);
            }
            else
            {
                this._catalogPen.Color = this._catalogColor;
            }

            this._catalogPen.Alignment = PenAlignment.Center;
            // Uses a dotted, one-pixel pen centered on its path.
            this._catalogPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        }
    }
}
