using System;
using System.Collections.Generic;
using System.Drawing;
using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.Core;

namespace de.solleNix.paperCMD.Api
{
	/// <summary>
	/// Marker search on one page: the page is crossed by scan lines, every run of marker colour is
	/// traced along its outline (PointSearch), measured (Crossmarker) and kept when it fits the
	/// setting, as AnalyseArea does for one area.
	/// </summary>
	public partial class PaperCOMMAND
	{
		/// <summary>
		/// Takes the page's scan lines and size, and converts the setting's limits from millimetres
		/// to pixels at the page's resolution. The permitted border is the margin along the page
		/// edges that is not traced, so a marker reaching into it is cut at the margin.
		/// </summary>
		internal PaperCOMMAND (IImageProcessor processor, int imageId, PaperCMDSetting setting, float permittedBorderMm)
		{
			ip = processor;
			this.imageId = imageId;
			Setting = setting;
			blnRemoveMarkers = setting.EraseMarker;
			bmp8Pixels = ip.GetScanLines(imageId);
			intBmpWidth = ip.GetWidth(imageId);
			intBmpHeight = ip.GetHeight(imageId);
			intBmpBitsPerPixel = ip.GetBitDepth(imageId);
			dblPagePixelWidth = ip.GetHorizontalResolution(imageId) / 25.4f;
			dblPagePixelHeight = ip.GetVerticalResolution(imageId) / 25.4f;
			// Rounded as SeparationTemplate rounds its permitted border, so a marker cut at the
			// margin still starts within the template's border.
			intMargin = Math.Max(1, Convert.ToInt32(permittedBorderMm * dblPagePixelWidth + 0.5f));
			intLineOffset = intMargin + 1;
			// Width is a marker's length and height its thickness, as Crossmarker measures them.
			intMaxWidth = (int)Math.Round(setting.DetectionMaxLength * dblPagePixelWidth);
			intMinWidth = (int)Math.Round(setting.DetectionMinLength * dblPagePixelWidth);
			intMaxHeight = (int)Math.Round(setting.DetectionMaxThickness * dblPagePixelWidth);
			intMinHeight = (int)Math.Round(setting.DetectionMinThickness * dblPagePixelWidth);
			lngMinRatio = setting.DetectionAspectRatio;
			lngMinBlackPercent = setting.DetectionMinFillRatio;
			// The outline of the largest marker, with room for ragged edges.
			intMaxContourPoints = 4 * (intMaxWidth + intMaxHeight);
		}

		/// <summary>
		/// Finds the markers that stand upright (taller than wide). Scan rows lie closer together
		/// than the shortest marker, so each such marker is crossed by one of them.
		/// </summary>
		internal IEnumerable<ColoredRectangle> SearchForVerticalMarkers ()
		{
			List<ColoredRectangle> markers = new List<ColoredRectangle>();
			for (int y = intLineOffset; y < intBmpHeight - intMargin; y += Math.Max(1, intMinWidth)) {
				int start = intMargin, cursor = y, x;
				while ((x = GetXwithGreyValue(start, intBmpWidth - intMargin, 1, y, 0, true)) > -1) {
					CollectMarker(PointSearch(x, y, intMargin, 4, ref start, ref cursor, true), true, markers);
				}
			}
			return markers;
		}

		/// <summary>
		/// Finds the markers that lie flat (wider than tall), along scan columns.
		/// </summary>
		internal IEnumerable<ColoredRectangle> SearchForHorizontalMarkers ()
		{
			List<ColoredRectangle> markers = new List<ColoredRectangle>();
			for (int x = intLineOffset; x < intBmpWidth - intMargin; x += Math.Max(1, intMinWidth)) {
				int start = intMargin, cursor = x, y;
				while ((y = GetYwithGreyValue(start, intBmpHeight - intMargin, 1, x, 0, true)) > -1) {
					CollectMarker(PointSearch(x, y, intMargin, 0, ref cursor, ref start, true), false, markers);
				}
			}
			return markers;
		}

		/// <summary>
		/// Paints a found marker out of the page, stretched to the nearer page edge (SetRectangleFree).
		/// </summary>
		/// <returns>Number of erased markers (0 or 1); 0 when the setting does not remove markers.</returns>
		internal int EraseMarker (int imageId, ColoredRectangle coloredRectangle)
		{
			Rectangle r = coloredRectangle.FoundRectangle;
			if (!blnRemoveMarkers || r.IsEmpty) return 0;
			Point[] corners = { new Point(r.Left, r.Top), new Point(r.Left, r.Bottom - 1), new Point(r.Right - 1, r.Bottom - 1), new Point(r.Right - 1, r.Top) };
			// An upright marker is blended across its width, as the horizontal scan's markers are.
			SetRectangleFree(corners, r.Height > r.Width);
			return 1;
		}

		/// <summary>
		/// Traces the outline of the marker-coloured shape that holds (x, y), one NextContourPoint
		/// step at a time, until it returns to its start, reaches intMaxContourPoints or finds no
		/// further point. The cursors are moved past the shape's right and bottom edge, so a scan
		/// goes on behind it. An empty list means (x, y) is no marker pixel.
		/// </summary>
		private List<Point> PointSearch (int x, int y, int margin, int direction, ref int xCursor, ref int yCursor, bool useColors)
		{
			List<Point> contour = new List<Point>();
			if (x < margin || y < margin || x > intBmpWidth - margin - 1 || y > intBmpHeight - margin - 1) return contour;
			if (!IsMarkerPixel(bmp8Pixels, x, y, useColors, intBmpBitsPerPixel)) return contour;

			// Neighbour offsets in clockwise order, starting and ending south-west; the direction
			// is an index into this table.
			int[,] directions = { { -1, 1 }, { -1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }, { 0, 1 }, { -1, 1 } };
			contour.Add(new Point(x, y));
			int index = 0, lastIndex = 0, turn = -1, maxX = x, maxY = y;
			bool closed = false, outside = false;
			while (!closed) {
				int before = lastIndex;
				outside = false;
				// One turn around the current point, until a new outline point is taken.
				for (int step = 0; step < 9 && lastIndex == before && !closed; step += 1) {
					NextContourPoint(x, y, ref directions, ref contour, ref index, ref lastIndex, ref turn, ref direction, ref closed, ref outside, ref maxX, ref maxY, useColors);
					if (lastIndex == before) turn += 1;
				}
				if (lastIndex == before) break;
			}
			xCursor = maxX + 1;
			yCursor = maxY + 1;
			return contour;
		}

		/// <summary>
		/// Measures a traced outline as AnalyseArea does, and keeps it when its orientation, size,
		/// aspect ratio and fill ratio fit the setting and its pixels match a marker colour.
		/// </summary>
		private void CollectMarker (List<Point> contour, bool upright, List<ColoredRectangle> markers)
		{
			// An outline cut at the point limit belongs to a shape larger than any marker.
			if (contour.Count < 3 || contour.Count >= intMaxContourPoints) return;
			Point[] corners;
			int width, height;
			float angle;
			Crossmarker(contour, out corners, out width, out height, out angle, false);
			Rectangle box = Rectangle.FromLTRB(corners[0].X, corners[0].Y, corners[2].X + 1, corners[2].Y + 1);
			if (box.Height > box.Width != upright) return;
			if (!((float)width / height > lngMinRatio)) return;
			if (height >= intMaxHeight || height <= intMinHeight || width >= intMaxWidth || width <= intMinWidth) return;
			long black;
			Color maincolor;
			int colorIndex;
			CountMarkerPixels(box, out black, out maincolor, out colorIndex);
			if (colorIndex < 0 || !(black > width * height * lngMinBlackPercent)) return;
			ColoredRectangle marker = new ColoredRectangle(box, maincolor, colorIndex);
			if (!markers.Contains(marker)) markers.Add(marker);
		}

		/// <summary>
		/// Counts the marker pixels in the box and averages their colour. The colour index is the
		/// colour definition that most of them match.
		/// </summary>
		private unsafe void CountMarkerPixels (Rectangle box, out long black, out Color maincolor, out int colorIndex)
		{
			long red = 0, green = 0, blue = 0;
			long[] perColor = new long[Setting.ValidColors.Count];
			int bytesPerPixel = intBmpBitsPerPixel / 8;
			black = 0;
			for (int y = box.Top; y < box.Bottom; y += 1) {
				byte* row = (byte*)bmp8Pixels[y].ToPointer();
				for (int x = box.Left; x < box.Right; x += 1) {
					byte b = row[x * bytesPerPixel], g = row[x * bytesPerPixel + 1], r = row[x * bytesPerPixel + 2];
					int c = Setting.ValidColors.FindIndex(d => d != null && d.Accel.GetSimilarRGB(r, g, b));
					if (c < 0) continue;
					perColor[c] += 1;
					black += 1;
					red += r;
					green += g;
					blue += b;
				}
			}
			colorIndex = black == 0 ? -1 : Array.IndexOf(perColor, System.Linq.Enumerable.Max(perColor));
			maincolor = black == 0 ? Color.Empty : Color.FromArgb((int)(red / black), (int)(green / black), (int)(blue / black));
		}
	}
}
