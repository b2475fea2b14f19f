/*
 * Draws flat and 3D-style one-pixel borders with GDI+ and hit-tests points against rectangles.
 * Both drawing methods skip drawing when the Graphics is null or the rectangle has no area, and
 * they dispose the pen they create.
 */
using System.Drawing;

namespace Telremex.Data.VSPEditor.Controls
{
    internal static partial class Renderers
    {
        public static class SpecialRenderers
        {
            internal static readonly Color HighlightColor = Color.FromArgb(128, 255, 255, 255);
            internal static readonly Color ShadowColor = Color.FromArgb(128, 0, 0, 0);
            internal static readonly Color DarkShadowColor = Color.Black;

            /// <summary>
            /// Both the right and bottom edges count as inside, unlike Rectangle.Contains, so for a
            /// 10 by 10 rectangle at 0,0 the point 10,10 is a hit.
            /// </summary>
            public static bool Contains(Rectangle rect, int x, int y)
            {
                return (x >= rect.Left &&
                        x <= rect.Right &&
                        y >= rect.Top &&
                        !(y > rect.Bottom));
            }

            public static void DrawRaisedBorder(Rectangle rect, Graphics graphics, Color color)
            {
                if (graphics == null ||
                    rect.Height <= 0 ||
                    rect.Width <= 0)
                {
                    return;
                }
                // The highlight runs along the top and left edges; for X 0 and width 10 the top
                // line spans x 0 to 8, which leaves x 9 for the dark edge.
                Pen pen = new Pen(HighlightColor, 1.0f);

                graphics.DrawLine(pen, rect.X, rect.Y,
                                                                  rect.Right - 2, rect.Y);
                graphics.DrawLine(pen, rect.X, rect.Y,
                                                                  rect.X, rect.Bottom - 2);

                int right;
                int bottom;

                right = rect.Right - 1;
                bottom = rect.Bottom - 1;
                pen.Color = DarkShadowColor;
                
                graphics.DrawLine(pen, right, rect.Y, right, bottom);
                graphics.DrawLine(pen, right, bottom, rect.X, bottom);

                // The half-transparent shadow sits one pixel inside the black edge and starts one
                // pixel in, so it does not cover the highlight.
                right = rect.Right - 2;
                bottom = rect.Bottom - 2;
                pen.Color = ShadowColor;

                graphics.DrawLine(pen, right, rect.Y + 1, right, bottom);
                graphics.DrawLine(pen, right, bottom, rect.X + 1, bottom);


                pen.Dispose();
            }

            public static void DrawBorder(Rectangle rect, Graphics graphics, Color color)
            {
                if (graphics == null ||
                    rect.Height <= 0 ||
                    rect.Width <= 0)
                {
                    return;
                }
                // DrawRectangle paints one pixel past its width and height, so shrinking by one
                // keeps a 10 by 10 outline within 0 to 9.
                Rectangle 
                    border = new Rectangle(
                        rect.X, rect.Y, 
                        rect.Width - 1, rect.Height - 1);
                Pen pen = new Pen(color);

                graphics.DrawRectangle(pen, border);

                pen.Dispose();
            }
        }
    }
}
