// Stand-in for the third-party convex hull of the Selvatia namespace, which the package registry
// does not serve (see README). Only the members PaperCOMMAND.Crossmarker calls: it computes the
// convex hull of the points (monotone chain), counter-clockwise for x right and y up, from the
// leftmost point, collinear points dropped. The graph is never closed (the caller passes false).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Selvatia
{
    public enum ConvexHullThreadUsage
    {
        All
    }

    public class ConvexHull
    {
        private readonly List<Point> points;
        private List<Point> result;

        public ConvexHull(List<Point> points, bool shouldCloseTheGraph, int initialResultGuessSize)
        {
            this.points = points;
            this.result = new List<Point>(initialResultGuessSize);
        }

        public void CalcConvexHull(ConvexHullThreadUsage threadUsage)
        {
            var sorted = this.points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
            {
                this.result = sorted;
                return;
            }

            var hull = new List<Point>();
            // Lower chain left to right, then upper chain right to left.
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (Point p in pass == 0 ? sorted : Enumerable.Reverse(sorted))
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            this.result = hull;
        }

        public Point[] GetResultsAsArrayOfPoint()
        {
            return this.result.ToArray();
        }

        private static long Cross(Point o, Point a, Point b)
        {
            return (long)(a.X - o.X) * (b.Y - o.Y) - (long)(a.Y - o.Y) * (b.X - o.X);
        }
    }
}
