/*
 * Keeps the hull of a point set in the quadrant lying left of and below a root point, in image
 * coordinates where Y grows downward. SetQuadrantLimits picks the end points and the root, and
 * IsGoodQuadrantForPoint filters candidates. TryAdd uses a binary search to place a candidate in
 * HullPoints, which is ordered by falling X. It then drops the points that the candidate makes
 * non-convex and refreshes the slope stored on the point before it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Selvatia
{
    internal sealed class QuadrantSpecific2 : Quadrant
    {
        #region Constructor

        internal QuadrantSpecific2(IList<IList<Point>> listOfListOfPoint, int initialResultGuessSize) : base(listOfListOfPoint, initialResultGuessSize)
        { }
        #endregion

        #region Specialized Algorithm
        /// <summary>
        /// R est antihoraire
        /// </summary>
        protected override void SetQuadrantLimits()
        {
            // Throws on an empty first list. xmax and ymax end up as the smallest X and, among
            // ties, the largest Y; xmin and ymin end up as the largest Y and, among ties, the
            // smallest X.
            Point FirstPixel = _listOfListOfPoint.First().First();
            int xmax = FirstPixel.X;
            int ymax = FirstPixel.Y;
            int xmin = xmax;
            int ymin = ymax;

            foreach (var list in _listOfListOfPoint)
            {
                foreach (var pixel in list)
                {
                    if (pixel.X <= xmax)
                    {
                        if (pixel.X == xmax)
                        {
                            if (pixel.Y > ymax)
                                ymax = pixel.Y;
                        }
                        else
                        {
                            xmax = pixel.X;
                            ymax = pixel.Y;
                        }
                    }
                    if (pixel.Y >= ymin)
                    {
                        if (pixel.Y == ymin)
                        {
                            if (pixel.X < xmin)
                                xmin = pixel.X;
                        }
                        else
                        {
                            xmin = pixel.X;
                            ymin = pixel.Y;
                        }
                    }
                }
            }
            FirstPoint = new PointInfo(xmin, ymin);
            LastPoint = new PointInfo(xmax, ymax);
            // The root takes its X from the bottom-most point and its Y from the leftmost one, so
            // the quadrant is the corner that these two points span.
            RootPoint = new Point(xmin, ymax);
        }
        protected override double GetLastPointSlopeToNext()
        {
            return double.MaxValue;
        }
        /// <summary>
        /// Est-ce que le point est plus près de notre racine que des autres extréma déjà trouvés
        /// </summary>
        protected override bool IsGoodQuadrantForPoint(Point pt)
        {
            if (pt.X < RootPoint.X && pt.Y > RootPoint.Y) return true;
            else return false;
        }
        /// <summary>
        /// True when the reference point is at least as far left and at least as low as (x, y) and
        /// differs from it, so (x, y) cannot become a hull point.
        /// </summary>
        internal override bool IsValueCannotBeConvexValueToAnotherOne(int x, int y, int xRef, int yRef)
        {
            if (x > xRef)
            {
                if (y <= yRef)
                    return true;
            }
            else
            {
                if (y < yRef && x >= xRef)
                    return true;
            }
            return false;
        }
        protected override void TryAdd(int x, int y)
        {
            //binary search
            int iLowerBound = 0;
            int iHigherBound = HullPoints.Count - 1;
            int iNotFound = iHigherBound;
            // Narrows the range to two neighbours, iLowerBound and iNotFound, whose X values
            // bracket x; an equal X stops the search at that index.
            while (iLowerBound != iNotFound - 1)
            {
                int iChoice = ((iNotFound - iLowerBound) >> 1) + iLowerBound;
                if (IsValueCannotBeConvexValueToAnotherOne(x, y, HullPoints[iChoice].X, HullPoints[iChoice].Y)) return;
                if (x > HullPoints[iChoice].X) iNotFound = iChoice;
                else if (x < HullPoints[iChoice].X) iLowerBound = iChoice; //Not expected but can happen, so will correct...
                else if (x == HullPoints[iChoice].X)
                {
                    iNotFound = iChoice;
                    iLowerBound = iChoice - 1;
                    break;
                }
            }



            PointInfo HigherPoint = HullPoints[iNotFound];
            // A candidate that is not below its smaller-X neighbour is dropped.
            if (y <= HigherPoint.Y) return;
            PointInfo LowerPoint = HullPoints[iLowerBound];

            double CandidateSlope = Geometry.CalcSlope(x, y, HigherPoint.X, HigherPoint.Y);
            // The hull changes only when the slope to that neighbour exceeds the stored slope of
            // the edge leaving iLowerBound.
            if (CandidateSlope > LowerPoint.SlopeToNext)
            {
                int UpperFix = iNotFound;
                int LowerFix = iLowerBound;

                // Earlier points lying above the candidate are passed over by moving UpperFix
                // back.
                if (HullPoints[iLowerBound].Y < y)
                {
                    UpperFix = iLowerBound;
                    while (HullPoints[UpperFix - 1].Y < y) UpperFix--;
                }

                // Moves LowerFix forward while the slope to the point two ahead is not greater
                // than the slope to the next point, skipping points that would no longer be
                // convex.
                while (LowerFix + 1 < iHigherBound)
                {
                    double NewSlope = Geometry.CalcSlope(x, y, HullPoints[LowerFix + 1].X, HullPoints[LowerFix + 1].Y);
                    if (Geometry.CalcSlope(x, y, HullPoints[LowerFix + 2].X, HullPoints[LowerFix + 2].Y) > NewSlope) break;
                    LowerFix++;
                }

                // The same walk runs toward index 0 on the larger-X side.
                while (UpperFix - 1 > 0)
                {
                    double NewSlope = Geometry.CalcSlope(x, y, HullPoints[UpperFix - 1].X, HullPoints[UpperFix - 1].Y);
                    if (Geometry.CalcSlope(x, y, HullPoints[UpperFix - 2].X, HullPoints[UpperFix - 2].Y) < NewSlope) break;
                    UpperFix--; ;
                }
                PointInfo CandidatePoint;
                if (LowerFix == iLowerBound) CandidatePoint = new PointInfo(x, y, CandidateSlope);
                else CandidatePoint = new PointInfo(x, y, Geometry.CalcSlope(x, y, HullPoints[LowerFix + 1].X, HullPoints[LowerFix + 1].Y));

                //we SHALL change something!
                if (LowerFix >= UpperFix)
                {
                    // With UpperFix 2 and LowerFix 4, the candidate overwrites index 2 and old
                    // entries 3 and 4 are removed, so old 5, the point its slope was measured to,
                    // follows it.
                    HullPoints[UpperFix] = CandidatePoint;
                    if (LowerFix > UpperFix)
                        HullPoints.RemoveRange(UpperFix + 1, LowerFix - UpperFix);
                }
                else
                {
                    // No point is removed here: LowerFix below UpperFix means the candidate fits
                    // between iLowerBound and iNotFound.
                    HullPoints.Insert(iNotFound, CandidatePoint);
                }
                // The point before the candidate gets its slope recomputed, since its old next
                // point may be gone.
                HullPoints[UpperFix - 1].SlopeToNext = Geometry.CalcSlope(x, y, HullPoints[UpperFix - 1].X, HullPoints[UpperFix - 1].Y);
            }
        }
        #endregion
    }
}
