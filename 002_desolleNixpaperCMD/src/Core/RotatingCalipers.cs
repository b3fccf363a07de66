using System;
using System.Drawing;

namespace de.solleNix.paperCMD.Core
{
    using NLog;
    using System.Drawing;

    /// <summary>
    /// Rotating-calipers search for the smallest-area rectangle enclosing a closed polygon. The
    /// points are walked in order and consecutive points form edges, so the input is expected to be
    /// an ordered hull outline.
    /// </summary>
    internal sealed class RotatingCalipers
    {
        /// <summary>
        /// Kept as the caller's array, not a copy, so changes the caller makes later are seen here.
        /// </summary>
        private Point[] Points;

        private readonly int NumPoints;
        private readonly bool[] EdgeChecked;

        private Point[] BestRectangle;
        private readonly Point[] ExtremesRectangle;
        private float BestWidth;
        private float BestHeight;
        private float BestAngle;

        /// <summary>
        /// One polygon index per caliper: 0 starts at min X, 1 at max Y, 2 at max X, 3 at min Y.
        /// Each index names the edge that starts at that point.
        /// </summary>
        private readonly int[] ControlPoints = new int[4];

        /// <summary>
        /// -1 means no caliper has been chosen to advance yet, so the first TryNextRect call leaves
        /// all four indices unchanged.
        /// </summary>
        private int CurrentControlPoint = -1;
        private float CurrentArea = float.MaxValue;
        private float BestArea = float.MaxValue;
        private int RectanglesExamined;

        /// <summary>
        /// Initialize the RotatingCalipers structure with points.
        /// </summary>
        /// <param name="In_Points">The input points</param>
        /// <param name="Num_Points">The number of input points</param>
        internal RotatingCalipers(Point[] In_Points, int Num_Points)
        {
            Points = In_Points;
            NumPoints = Num_Points;

            // Find the initial control points.
            int xmin = Points[0].X, xmax = xmin;
            int ymin = Points[0].Y, ymax = ymin;

            int xmin_i = 0, xmax_i = 0,
                ymin_i = 0, ymax_i = 0;

            // A closing point that repeats the first is dropped, so every edge (i, i+1 mod
            // NumPoints) has nonzero length at the seam. Example: 5 points whose last equals the
            // first give NumPoints 4.
            if (Points[NumPoints - 1] == Points[0]) {
                NumPoints -= 1;
            }

            // On a tie the first index found is kept, because the comparisons are strict.
            for (int i = 1; i < NumPoints; i++) {
                if (xmin > Points[i].X)
                {
                    xmin = Points[i].X; 
                    xmin_i = i;
                }
                if (xmax < Points[i].X) { xmax = Points[i].X; xmax_i = i; }
                if (ymin > Points[i].Y) { ymin = Points[i].Y; ymin_i = i; }
                if (ymax < Points[i].Y) { ymax = Points[i].Y; ymax_i = i; }
            }

            // Axis-aligned bounding box, listed as (min,min), (min,max), (max,max), (max,min).
            ExtremesRectangle = new Point[] { new Point(xmin, ymin), new Point(xmin, ymax), new Point(xmax, ymax), new Point(xmax, ymin) };

            ControlPoints[0] = xmin_i;
            ControlPoints[1] = ymax_i;
            ControlPoints[2] = xmax_i;
            ControlPoints[3] = ymin_i;

            CurrentControlPoint = -1;
            RectanglesExamined = 0;
            CurrentArea = float.MaxValue;
            BestArea = float.MaxValue;
            BestRectangle = null;

            EdgeChecked = new bool[NumPoints];
            for (int i = 0; i < NumPoints; i++)
            {
                EdgeChecked[i] = false;
            }
        }

        /// <summary>
        /// Searches for the smallest rectangle containing the points.
        /// </summary>
        /// <param name="rect">the rectangle to return.</param>
        internal void GetSmallestRect(out Point[] rect)
        {
            // The loop bound is the array length, not NumPoints, so a dropped closing point adds
            // one more step. Each step advances one caliper by one edge.
            while (RectanglesExamined < Points.Length)
            {
                TryNextRect();
            }

            rect = BestRectangle;
        }

        /// <summary>
        /// Returns the best rectangle's width, height, and angle.
        /// </summary>
        internal void GetGeometry(out float Width, out float Height, out float Angle)
        {
            Width = BestWidth;
            Height = BestHeight;
            Angle = BestAngle;
        }

        /// <summary>
        /// Returns the extremes rectangle.
        /// </summary>
        /// <param name="rect">the rectangle to return.</param>
        internal void GetExtremesRect(out Point[] rect)
        {
            rect = ExtremesRectangle;
        }

        /// <summary>
        /// Finds the best rectangle containing with the sides of the first rectangle or those on either side of it.
        /// If this is smaller than our previous rectangles, use it instead.
        /// </summary>
        private void GetBestRectangle(
            float px0, float py0, float dx0, float dy0,
            float px1, float py1, float dx1, float dy1,
            float px2, float py2, float dx2, float dy2,
            float px3, float py3, float dx3, float dy3)
        {
            // Find the points of each segment's intersection.
            PointF[] Intersections = new PointF[4];

            // Corner 0 is where caliper lines 0 and 1 meet, corner 1 is lines 1 and 2, and so on
            // around. Parallel lines leave that corner unchanged at (0,0), since the return value
            // is ignored.
            FindIntersection(px0, py0, px0 + dx0, py0 + dy0,
                px1, py1, px1 + dx1, py1 + dy1,
                ref Intersections[0]);

            FindIntersection(px1, py1, px1 + dx1, py1 + dy1,
                px2, py2, px2 + dx2, py2 + dy2,
                ref Intersections[1]);

            FindIntersection(px2, py2, px2 + dx2, py2 + dy2,
                px3, py3, px3 + dx3, py3 + dy3,
                ref Intersections[2]);

            FindIntersection(px3, py3, px3 + dx3, py3 + dy3,
                px0, py0, px0 + dx0, py0 + dy0,
                ref Intersections[3]);

            // Check the rectangle's width, height, and area.
            float ldx = Intersections[0].X - Intersections[1].X;
            float ldy = Intersections[0].Y - Intersections[1].Y;
            // w is the length of side corner0 to corner1 and h is the length of side corner1 to
            // corner2.
            float w = (float)Math.Sqrt(ldx * ldx + ldy * ldy);
            
            float ldx2 = Intersections[1].X - Intersections[2].X;
            float ldy2 = Intersections[1].Y - Intersections[2].Y;
            float h = (float)Math.Sqrt(ldx2 * ldx2 + ldy2 * ldy2);

            CurrentArea = w * h;
            // Strict less-than keeps the first rectangle found when several have equal area.
            if (CurrentArea < BestArea)
            {
                // This rectangle is an improvement. Save it.
                BestArea = CurrentArea;

                // Calculate the RotatedRect.
                float extra_angle;

                // Width is always the shorter side. When the first side is the longer one, -90
                // degrees is added to the angle so that it still refers to that side.
                if (w > h)
                {
                    BestWidth = h;
                    BestHeight = w;
                    extra_angle = -90;
                }
                else
                {
                    BestWidth = w;
                    BestHeight = h;
                    extra_angle = 0;

                }
                // Atan of |dy|/|dx| gives 0 to 90 degrees. Example: ldx=3, ldy=4 with w>h gives
                // 53.13 - 90 = -36.87. When ldx is 0, the division yields infinity and Atan
                // returns 90.
                BestAngle = (float)(180 / Math.PI * Math.Atan((double)Math.Abs(ldy) / Math.Abs(ldx))) + extra_angle;

                // The corners are cut to int, not rounded, so -0.5 becomes 0 and 2.9 becomes 2.
                BestRectangle = new Point[]
                {
                new Point((int)Intersections[0].X, (int)Intersections[0].Y),
                new Point((int)Intersections[1].X, (int)Intersections[1].Y),
                new Point((int)Intersections[2].X, (int)Intersections[2].Y),
                new Point((int)Intersections[3].X, (int)Intersections[3].Y),
                };
            }
        }


        /// <summary>
        /// Try the next potential rectangle.
        /// </summary>
        private void TryNextRect()
        {
            // Advance to the next control point.
            if (CurrentControlPoint >= 0)
            {
                // Only the caliper chosen on the previous call is moved, one edge forward,
                // wrapping modulo NumPoints.
                ControlPoints[CurrentControlPoint] = (ControlPoints[CurrentControlPoint] + 1) % NumPoints;
            }

            // Find the edge dx and dy for each control point.
            float dx0, dy0, dx1, dy1, dx2, dy2, dx3, dy3;
            FindDxDy(out dx0, out dy0, ControlPoints[0]);
            FindDxDy(out dx1, out dy1, ControlPoints[1]);
            FindDxDy(out dx2, out dy2, ControlPoints[2]);
            FindDxDy(out dx3, out dy3, ControlPoints[3]);

            // Now see where the next cycle occurs.
            float dx = dx0;
            float dy = dy0;
            // Each caliper's edge is rotated into the frame of caliper 0 (by 90, 180 and 270
            // degrees), so all four can be compared as angles in one quadrant.
            float rot1dx = -dy1;
            float rot1dy = dx1;
            float negdx = -dx2;
            float negdy = -dy2;
            float rot3dx = dy3;
            float rot3dy = -dx3;

            float best_fraction = 1;
            float best_numer = 0;

            // No control point has been chosen yet.
            int best_cp = -1;

            // Among edges with both components >= 0, the one with the smallest dy/dx angle wins.
            // The products avoid dividing. At the start, best_numer=0 and best_fraction=1, so any
            // edge in the quadrant qualifies.
            if ((dx >= 0)
                && (dy >= 0)
                && (dx * best_numer <= best_fraction * dy))
            {
                best_fraction = dx;
                best_numer = dy;
                best_cp = 0;
            }
            if ((rot1dx >= 0)
                && (rot1dy >= 0)
                && (rot1dx * best_numer <= best_fraction * rot1dy))
            {
                best_fraction = rot1dx;
                best_numer = rot1dy;
                best_cp = 1;
            }

            if ((negdx >= 0)
                && (negdy >= 0)
                && (negdx * best_numer <= best_fraction * negdy))
            {
                best_fraction = negdx;
                best_numer = negdy;
                best_cp = 2;
            }
            if ((rot3dx >= 0)
                && (rot3dy >= 0)
                && (rot3dx * best_numer <= best_fraction * rot3dy))
            {
                best_fraction = rot3dx;
                best_numer = rot3dy;
                best_cp = 3;
            }

            CurrentControlPoint = best_cp;

            // When no edge lies in the quadrant, this step counts as examined but no rectangle is
            // built.
            if (CurrentControlPoint == -1)
            {
                RectanglesExamined++;
                return;
            }
            // Marks the edge as used. Nothing in this class reads this flag.
            EdgeChecked[ControlPoints[CurrentControlPoint]] = true;

            RectanglesExamined++;

            UpdateBestRect();
        }

        /// <summary>
        /// Creates and examines the bounding rectangle for this
        /// configuration of control points.
        /// </summary>
        private void UpdateBestRect()
        {
            // Now see where the side numbered side is for this
            // control point.
            int edge = ControlPoints[CurrentControlPoint];

            // Index of the edge's end point.
            int edge1 = (edge + 1) % NumPoints;

            // Get the edge's direction vector.
            float dx = Points[edge1].X - Points[edge].X;
            float dy = Points[edge1].Y - Points[edge].Y;

            // Rotate the appropriate amount.
            switch (CurrentControlPoint)
            {
                case 0:
                    break;
                case 1:
                    float tmp = dx;
                    dx = -dy;
                    dy = tmp;
                    break;
                case 2:
                    dx = -dx;
                    dy = -dy;
                    break;
                case 3:
                    float tmpX = dx;
                    dx = dy;
                    dy = -tmpX;
                    break;
                default:
                    break;
            }

            GetBestRectangle(
                Points[ControlPoints[0]].X, Points[ControlPoints[0]].Y, dx, dy,
                Points[ControlPoints[1]].X, Points[ControlPoints[1]].Y, dy, -dx,
                Points[ControlPoints[2]].X, Points[ControlPoints[2]].Y, -dx, -dy,
                Points[ControlPoints[3]].X, Points[ControlPoints[3]].Y, -dy, dx);
        }

        /// <summary>
        /// Finds the direction vector of the next edge for control point i.
        /// </summary>
        private void FindDxDy(out float dx, out float dy, int i)
        {
            int i1 = (i + 1) % NumPoints;
            dx = Points[i1].X - Points[i].X;
            dy = Points[i1].Y - Points[i].Y;
        }

        /// <summary>
        /// Find the point of intersection between the lines p1 --> p2 and p3 --> p4.
        /// </summary>
        private bool FindIntersection(
            float X1, float Y1, float X2, float Y2, // Line 1.
            float A1, float B1, float A2, float B2, // Line 2.
            ref PointF intersection)
        {
            // Get the segments' parameters.
            float dx21 = X2 - X1;
            float dy21 = Y2 - Y1;
            float dx43 = A2 - A1;
            float dy43 = B2 - B1;

            // Solve the equations.
            float denominator = dx43 * dy21 - dy43 * dx21;
            // Nearly parallel lines (|cross product| < 0.001) have no stable intersection, so
            // false is returned and the result is left as it was.
            if (Math.Abs(denominator) < .001) {
                return false;
            }

            // Parameter along line 1 from (X1,Y1). Example: the x-axis from (0,0) with direction
            // (1,0) and the vertical line through (2,-1) with direction (0,1) give r3 = 2, so the
            // intersection is (2,0).
            float r3 = (dx43 * (Y1 - B1) + dy43 * (A1 - X1)) / -denominator;

            // Find the point of intersection.
            intersection = new PointF(X1 + r3 * dx21, Y1 + r3 * dy21);

            return true;
        }

        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
