/*
 * Holds an immutable map point and gives the straight-line distance to another, so (0,0) to (3,4)
 * is 5; ToString writes "(3, 4)".
 */
using System;

namespace DalsaLor
{
    /// <summary>
    /// A point in map coordinates (metres).
    /// </summary>
    public class DPoint
    {
        public readonly double X;
        public readonly double Y;

        public DPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double distance(DPoint p)
        {
            return Math.Sqrt(Math.Pow(p.X - X, 2) + Math.Pow(p.Y - Y, 2));
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
