/*
 * Provides 2D geometry helpers: distances, angles, rotation about a centre, and rescaling a point
 * along its direction from an origin. The segment Project overloads rotate both ends about a
 * centre, which is either given or the segment's midpoint. They then move each rotated end to half
 * the requested length from that centre.
 */
using System;
using System.Drawing;

namespace Telremex.Data.VSPEditor.Controls
{
    internal static partial class Renderers
    {
        /// <summary>
        /// Returns asin(x / hypotenuse) in degrees, so results lie between -90 and 90 and the sign
        /// of y is lost; 3,4 gives about 36.87. At 0,0 the division is 0/0 and the result is NaN.
        /// </summary>
        public static double GetAngle(int x, int y)
        {
            return Math.Asin(x / Hypotenuse
                (x, y)) * 180.0 / Math.PI;
        }

        /// <summary>
        /// The squares are computed in int before widening, so components above 46340 overflow.
        /// </summary>
        public static double Hypotenuse(int x, int y)
        {
            return Math.Sqrt(x * x + y * y);
        }

        public static double GetAngle(float x, float y)
        {
            return Math.Asin(x / Hypotenuse
                (x, y)) * 180.0 / Math.PI;
        }

        public static double Hypotenuse(float x, float y)
        {
            return Math.Sqrt(x * x + y * y);
        }

        public static double Distance(Point start, Point end)
        {
            int x = Math.Abs(end.X - start.X);
            int y = Math.Abs(end.Y - start.Y);

            return Hypotenuse(x, y);
        }

        public static double Distance(PointF start, PointF end)
        {
            float x = Math.Abs(end.X - start.X);
            float y = Math.Abs(end.Y - start.Y);

            return Hypotenuse(x, y);
        }

        /// <summary>
        /// With Y growing downward as on screen, positive degrees turn clockwise; 1,0 rotated about
        /// 0,0 by 90 gives about 0,1.
        /// </summary>
        public static PointF RotatePoint(PointF point, PointF center, double degrees)
        {
            PointF p = new PointF();
            double angle;

            angle = Math.PI * degrees / 180.0;

            p.X = (float)(Math.Cos(angle) * (point.X - center.X) -
                                   Math.Sin(angle) * (point.Y - center.Y) + center.X);
            p.Y = (float)(Math.Sin(angle) * (point.X - center.X) +
                                   Math.Cos(angle) * (point.Y - center.Y) + center.Y);

            return p;
        }

        /// <summary>
        /// Scales the origin-to-point vector to the given length: origin 0,0, point 3,4 and length
        /// 10 give 6,8. A point equal to the origin divides by zero and yields NaN.
        /// </summary>
        public static PointF Project(PointF point, PointF origin, double length)
        {
            PointF k = new PointF();
            double distance = Distance(origin, point);

            k.X = (float)((point.X - origin.X) * length / distance) + origin.X;
            k.Y = (float)((point.Y - origin.Y) * length / distance) + origin.Y;

            return k;
        }

        public static void Project(Point start, Point end, double angle, double length, out PointF first, out PointF second)
        {
            // Converts to PointF and uses the midpoint overload below.
            Project(
                new PointF(start.X, start.Y),
                new PointF(end.X, end.Y),
                angle, length, out first, out second);
        }

        public static void Project(PointF start, PointF end, PointF center, double angle, double length, out PointF first, out PointF second)
        {
            PointF j = RotatePoint(start, center, angle);
            PointF g = RotatePoint(end, center, angle);
            double distance = length / 2.0;

            first = Project(j, center, distance);
            second = Project(g, center, distance);
        }

        public static void Project(PointF start, PointF end, double angle, double length, out PointF first, out PointF second)
        {
            PointF f = new PointF();
            PointF d = new PointF();

            // Adding half the gap to the smaller coordinate gives the midpoint; start 0,0 and end
            // 4,0 give 2,0.
            if (start.X < end.X)
            {
                f.X = Math.Abs(end.X - start.X) / 2.0f + start.X;
            }
            else
            {
                f.X = Math.Abs(end.X - start.X) / 2.0f + end.X;
            }

            if (start.Y < end.Y)
            {
                f.Y = Math.Abs(end.Y - start.Y) / 2.0f + start.Y;
            }
            else
            {
                f.Y = Math.Abs(end.Y - start.Y) / 2.0f + end.Y;
            }

            // With angle 90 and length 2, the example's ends rotate to 2,-2 and 2,2 and project to
            // 2,-1 and 2,1.
            d = RotatePoint(start, f, angle);
            PointF e = RotatePoint(end, f, angle);
            double distance = length / 2.0;

            first = Project(d, f, distance);
            second = Project(e, f, distance);
        }
    }
}
