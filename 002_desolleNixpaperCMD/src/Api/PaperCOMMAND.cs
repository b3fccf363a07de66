/*
 * Finds marker rectangles on a page bitmap along fixed scan lines and records their size and
 * average colour per area. AnalyseArea gets one scan line from CalculateMarkerMaxDimension and
 * walks it with GetXwithGreyValue or GetYwithGreyValue to find runs of marker pixels. It traces
 * each run's outline with PointSearch, fits a minimal rectangle with Crossmarker, and tests ratio,
 * angle, size and fill through RectangleBlackdots before writing to the PageResult. When the
 * marker's colour matches a configured colour, SetRectangleFree paints over it. bmp8Pixels, the
 * bitmap size fields, Setting and ip are shared state that must be set before AnalyseArea runs.
 */
using System;
using System.Runtime;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;
using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.Core;


namespace de.solleNix.paperCMD.Api
{
	/// <summary>
	/// Diese Klasse ist die öffentliche Schnittstelle von paperCMD, wichtigste Objekte für die Ansteuerung
	/// </summary>
	/// <remarks>Diese Klasse besitzt eine Reihe von Methoden und Functions, die sich direkt um die Verarbeitung eines Zetteln kümmert.</remarks>
	public partial class PaperCOMMAND
	{
		/// <summary>
		/// Size limits in pixels for an accepted marker rectangle; the bounds are exclusive, since
		/// AnalyseArea compares with &lt; and &gt;.
		/// </summary>
		private int intMaxWidth;
		private int intMinWidth;
		private int intMaxHeight;
		private int intMinHeight;
		/// <summary>
		/// intMargin is the border that contour tracing never enters; intLineOffset is the distance
		/// of the edge scan lines from the page border.
		/// </summary>
		private int intMargin;
		private int intLineOffset;
		/// <summary>
		/// Cap on contour length; NextContourPoint stops adding at this count minus one, and
		/// AnalyseArea rejects contours longer than this.
		/// </summary>
		private int intMaxContourPoints;

		/// <summary>
		/// lngMinRatio is the lowest accepted width/height ratio; lngMinBlackPercent is the share
		/// of the rectangle area that must hold marker pixels.
		/// </summary>
		private float lngMinRatio;
		private float lngMinBlackPercent;

		private IImageProcessor ip;
		/// <summary>
		/// Diese Zahl enthält die ID des aktuellen Bildes/Seite/Zettel
		/// </summary>
		private int imageId;

		/// <summary>
		/// One pointer per bitmap row, indexed by y; each pixel is read as blue, green, red bytes
		/// at x times the bytes per pixel.
		/// </summary>
		private IntPtr[] bmp8Pixels;
		private int intBmpWidth;
		private int intBmpHeight;
		private int intBmpBitsPerPixel;

		private float dblPagePixelHeight;

		private float dblPagePixelWidth;

		private bool blnRemoveMarkers;

		private PaperCMDSetting Setting;

		private int intScanLineCount;
		/// <summary>
		/// Lookup indexed by a raw byte value (0 to 255); RemoveHorizontalLine sums these weights
		/// over every byte of a row.
		/// </summary>
		private int[] pixelWeights;

		/// <summary>
		/// Maps an area number to a one-pixel-thick scan line: the step is 1 on the axis that
		/// varies and 0 on the fixed one. Areas 0 and 1 are the top row halves, 2 to 7 the left and
		/// right edges in thirds, 8 and 9 the bottom halves, 10 to 12 the centre column in thirds,
		/// 13 to 21 full-height columns and 22 to 30 full-width rows. Example: width 1000 and
		/// intMargin 20 give area 1 a span of x 500 to 980. Any other number returns all zeros, so
		/// AnalyseArea scans nothing.
		/// </summary>
		private void CalculateMarkerMaxDimension (int AreaNumber, out int xStart, out int xEnd, out int xStep, out int yStart, out int yEnd, out int yStep)
		{
			switch (AreaNumber) {
			case 0:
				xStart = intMargin;
				xEnd = intBmpWidth / 2;
				xStep = 1;
				yStart = intLineOffset;
				yEnd = intLineOffset;
				yStep = 0;
				return;
			case 1:
				xStart = intBmpWidth / 2;
				xEnd = intBmpWidth - intMargin;
				xStep = 1;
				yStart = intLineOffset;
				yEnd = intLineOffset;
				yStep = 0;
				return;
			case 2:
				xStart = intLineOffset;
				xEnd = intLineOffset;
				xStep = 0;
				yStart = intMargin;
				yEnd = intBmpHeight / 3;
				yStep = 1;
				return;
			case 3:
				xStart = intBmpWidth - intLineOffset;
				xEnd = intBmpWidth - intLineOffset;
				xStep = 0;
				yStart = intMargin;
				yEnd = intBmpHeight / 3;
				yStep = 1;
				return;
			case 4:
				xStart = intLineOffset;
				xEnd = intLineOffset;
				xStep = 0;
				yStart = intBmpHeight / 3;
				yEnd = intBmpHeight / 3 * 2;
				yStep = 1;
				return;
			case 5:
				xStart = intBmpWidth - intLineOffset;
				xEnd = intBmpWidth - intLineOffset;
				xStep = 0;
				yStart = intBmpHeight / 3;
				yEnd = intBmpHeight / 3 * 2;
				yStep = 1;
				return;
			case 6:
				xStart = intLineOffset;
				xEnd = intLineOffset;
				xStep = 0;
				yStart = intBmpHeight / 3 * 2;
				yEnd = intBmpHeight - intMargin;
				yStep = 1;
				return;
			case 7:
				xStart = intBmpWidth - intLineOffset;
				xEnd = intBmpWidth - intLineOffset;
				xStep = 0;
				yStart = intBmpHeight / 3 * 2;
				yEnd = intBmpHeight - intMargin;
				yStep = 1;
				return;
			case 8:
				xStart = intMargin;
				xEnd = intBmpWidth / 2;
				xStep = 1;
				yStart = intBmpHeight - intLineOffset;
				yEnd = intBmpHeight - intLineOffset;
				yStep = 0;
				return;
			case 9:
				xStart = intBmpWidth / 2;
				xEnd = intBmpWidth - intMargin;
				xStep = 1;
				yStart = intBmpHeight - intLineOffset;
				yEnd = intBmpHeight - intLineOffset;
				yStep = 0;
				return;
			case 10:
				xStart = intBmpWidth / 2;
				xEnd = intBmpWidth / 2;
				xStep = 0;
				yStart = intMargin;
				yEnd = intBmpHeight / 3;
				yStep = 1;
				return;
			case 11:
				xStart = intBmpWidth / 2;
				xEnd = intBmpWidth / 2;
				xStep = 0;
				yStart = intBmpHeight / 3;
				yEnd = intBmpHeight / 3 * 2;
				yStep = 1;
				return;
			case 12:
				xStart = intBmpWidth / 2;
				xEnd = intBmpWidth / 2;
				xStep = 0;
				yStart = intBmpHeight / 3 * 2;
				yEnd = intBmpHeight - intMargin;
				yStep = 1;
				return;
			case 13:
				// Areas 13 to 21 place their column at a multiple of the width divided by an
				// EmbeddedData divisor. Multiplying before dividing keeps the integer result exact
				// to one pixel.
				xStart = intBmpWidth / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 14:
				xStart = intBmpWidth * 2 / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * 2 / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 15:
				xStart = intBmpWidth * 3 / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * 3 / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 16:
				xStart = intBmpWidth * 4 / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * 4 / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 17:
				xStart = intBmpWidth * 5 / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * 5 / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 18:
				xStart = intBmpWidth * EmbeddedData.GetInt(11) / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * EmbeddedData.GetInt(11) / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 19:
				xStart = intBmpWidth * EmbeddedData.GetInt(12) / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * EmbeddedData.GetInt(12) / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 20:
				xStart = intBmpWidth * 8 / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * 8 / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 21:
				xStart = intBmpWidth * 9 / EmbeddedData.GetInt(2);
				xEnd = intBmpWidth * 9 / EmbeddedData.GetInt(2);
				xStep = 0;
				yStart = intMargin + intLineOffset;
				yEnd = intBmpHeight - intMargin - intLineOffset;
				yStep = 1;
				return;
			case 22:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 23:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * 2 / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * 2 / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 24:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * 3 / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * 3 / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 25:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * 4 / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * 4 / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 26:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * 5 / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * 5 / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 27:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * EmbeddedData.GetInt(11) / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * EmbeddedData.GetInt(11) / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 28:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * EmbeddedData.GetInt(12) / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * EmbeddedData.GetInt(12) / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 29:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * 8 / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * 8 / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			case 30:
				xStart = intMargin + intLineOffset;
				xEnd = intBmpWidth - intMargin - intLineOffset;
				xStep = 1;
				yStart = intBmpHeight * 9 / EmbeddedData.GetInt(2);
				yEnd = intBmpHeight * 9 / EmbeddedData.GetInt(2);
				yStep = 0;
				return;
			default:
				xStart = 0;
				xEnd = 0;
				xStep = 0;
				yStart = 0;
				yEnd = 0;
				yStep = 0;
				return;
			}
		}

		/// <summary>
		/// Sucht in einer waahgerechten vektoren nach Grauwerten
		/// </summary>
		private int GetXwithGreyValue (int xStart, int xEnd, int step, int y, int offset, bool useColors = true)
		{
			// Returns the x of the first pixel of the first marker run that is followed by a
			// non-marker pixel. It returns -1 when no run ends before xEnd, so a run that reaches
			// xEnd is not reported. The step argument is not read; x always advances by 1.
			// Example: marker pixels 105 to 110, xStart 100, offset 0: found becomes 105, and x
			// 111 returns 105.
			int found = 0;
			for (int x = xStart + offset; x < xEnd; x += 1) {
				if (IsMarkerPixel(bmp8Pixels, x, y, useColors, intBmpBitsPerPixel)) {
					if (found == 0) found = x;
					continue;
				}
				// In debug mode, every scanned non-marker pixel is painted red so the scan line
				// shows up on the page.
				if (Setting.Debug) ip.PixelSetColor(imageId, x, y, Color.Red);
				if (found > 0) return found;
				found = 0;
			}
			return -1;
		}

		/// <summary>
		/// Sucht in einer senkrechten Vektoren nach Grauwerten.
		/// </summary>
		private int GetYwithGreyValue (int yStart, int yEnd, int step, int x, int offset, bool useColors = true)
		{
			// Same search as GetXwithGreyValue, down a column; it returns the first y of a run
			// that ends before yEnd, or -1, and paints scanned background blue in debug mode.
			int found = 0;
			for (int y = yStart + offset; y < yEnd; y += 1) {
				if (IsMarkerPixel(bmp8Pixels, x, y, useColors, intBmpBitsPerPixel)) {
					if (found == 0) found = y;
					continue;
				}
				if (Setting.Debug) ip.PixelSetColor(imageId, x, y, Color.Blue);
				if (found > 0) return found;
				found = 0;
			}
			return -1;
		}

		/// <summary>
		/// Hauptanalysefunktion - analysiert einen enzelnen Markenbereich eines Zettels
		/// </summary>
		internal void AnalyseArea (int AreaNumber, ref PageResult Result)
		{
			int xStart = 0, xEnd = 0, xStep = 0, yStart = 0, yEnd = 0, yStep = 0;
			int start = 0;
			int cursor = 0;
			int offset = 0;
			// Smallest contour length accepted as a marker, taken from EmbeddedData.
			int minPoints = EmbeddedData.GetInt(15);
			bool hit = false;
			int x, y;
			List<Point> contour;
			Point[] corners;
			int width, height;
			float angle;
			long black;
			Color maincolor;

			CalculateMarkerMaxDimension(AreaNumber, out xStart, out xEnd, out xStep, out yStart, out yEnd, out yStep);

			// Horizontal scan. Each pass restarts at start plus offset. start goes to PointSearch
			// by ref, so whatever PointSearch leaves there decides where the next search begins.
			if (xStep > 0) {
				start = xStart;
				while ((x = GetXwithGreyValue(start, xEnd, xStep, yStart, offset, true)) > -1) {
					offset = 1;
					hit = false;
					// Traces from the row above, on and below the scan line, so a run touched at
					// the very edge of the marker still yields an outline.
					for (int i = yStart - 1; i < yStart + 2; i += 1) {
						contour = PointSearch(x, i, intMargin, 4, ref start, ref cursor, true);
						// Contours outside the length window are skipped before the costlier
						// rectangle fit. A contour in range raises offset, so the next search
						// skips further past this run.
						if (contour.Count >= minPoints && contour.Count <= intMaxContourPoints) {
							offset = EmbeddedData.GetInt(16);
							Crossmarker(contour, out corners, out width, out height, out angle, Setting.Debug);
							// Float division keeps ratios such as 35/10 = 3.5 instead of
							// truncating them to 3.
							if ((float)width / height > lngMinRatio) {
								// The angle must fall in one of two EmbeddedData windows for a
								// horizontal marker to count.
								if (angle > EmbeddedData.GetFloat(6) && angle < EmbeddedData.GetFloat(7) || angle > EmbeddedData.GetFloat(8) && angle < EmbeddedData.GetFloat(9)) {
									// corners[0] and corners[2] are the opposite corners of the
									// fitted rectangle, so the whole marker must lie within the
									// scanned x span.
									if (height < intMaxHeight && height > intMinHeight && width < intMaxWidth && width > intMinWidth && xStart <= corners[0].X && xEnd >= corners[2].X) {
										RectangleBlackdots(corners, width, height, angle, out black, out maincolor);
										// Fill test: width 40, height 10 and lngMinBlackPercent
										// 0.5 need more than 200 marker pixels inside the rotated
										// rectangle.
										if (black > width * height * lngMinBlackPercent) {
											DrawCross(contour);
											Boxcounts box = default(Boxcounts);
											box.black = (int)black;
											box.red = maincolor.R;
											box.green = maincolor.G;
											box.blue = maincolor.B;
											// The result is stored before the colour check, so a
											// marker of a colour not listed for this area is still
											// reported.
											Result.SetResult((byte)AreaNumber, box);
											int[] markerColors = Setting.MarkerConfig.Area[(byte)AreaNumber].MarkerColor;
											// An area with no colour list keeps its result; break
											// leaves the three-row loop, and the outer search goes
											// on.
											if (markerColors == null) break;
											for (int c = 0; c < markerColors.Length; c += 1) {
												int color = markerColors[c];
												// The average colour is compared with each colour
												// index configured for the area; the first similar
												// one removes the marker from the page as a
												// horizontal band.
												if (Setting.ValidColors[color].Accel.GetSimilarRGB(maincolor.R, maincolor.G, maincolor.B)) {
													hit = true;
													SetRectangleFree(corners, true);
													break;
												}
											}
											break;
										}
									}
								}
							}
						}
						if (hit) break;
					}
				}
			}

			// Vertical scan. It starts from cursor, which PointSearch can move by ref, and traces
			// in direction 0 instead of 4.
			if (yStep > 0) {
				cursor = yStart;
				while ((y = GetYwithGreyValue(cursor, yEnd, yStep, xStart, offset, true)) > -1) {
					offset = 1;
					hit = false;
					// Tries the columns left of, on and right of the scan column.
					for (int i = xStart - 1; i < xStart + 2; i += 1) {
						contour = PointSearch(i, y, intMargin, 0, ref start, ref cursor, true);
						if (contour.Count >= minPoints && contour.Count <= intMaxContourPoints) {
							offset = EmbeddedData.GetInt(16);
							bool execute = false;
							execute = Setting.Debug;
							Crossmarker(contour, out corners, out width, out height, out angle, execute);
							if ((float)width / height > lngMinRatio) {
								// Vertical markers accept one exact angle or either of two
								// EmbeddedData windows.
								if (angle == EmbeddedData.GetFloat(5) || (angle > EmbeddedData.GetFloat(10) && angle < EmbeddedData.GetFloat(11) || angle < EmbeddedData.GetFloat(12) && angle > EmbeddedData.GetFloat(13))) {
									// The fitted rectangle must lie within the scanned y span.
									if (height < intMaxHeight && height > intMinHeight && width < intMaxWidth && width > intMinWidth && yStart <= corners[0].Y && yEnd >= corners[2].Y) {
										RectangleBlackdots(corners, width, height, angle, out black, out maincolor);
										if (black > width * height * lngMinBlackPercent) {
											DrawCross(contour);
											Boxcounts box = default(Boxcounts);
											box.black = (int)black;
											box.red = maincolor.R;
											box.green = maincolor.G;
											box.blue = maincolor.B;
											Result.SetResult((byte)AreaNumber, box);
											int[] markerColors = Setting.MarkerConfig.Area[(byte)AreaNumber].MarkerColor;
											if (markerColors == null) break;
											for (int c = 0; c < markerColors.Length; c += 1) {
												int color = markerColors[c];
												if (Setting.ValidColors[color].Accel.GetSimilarRGB(maincolor.R, maincolor.G, maincolor.B)) {
													hit = true;
													// Colour matched: the marker is erased by vertical
													// interpolation.
													SetRectangleFree(corners, false);
													break;
												}
											}
											break;
										}
									}
								}
							}
						}
						if (hit) break;
					}
				}
			}
		}

		/// <summary>
		/// Debug aid only: paints the traced contour lime.
		/// </summary>
		private void DrawCross (List<Point> contour)
		{
			if (!Setting.Debug) return;
			foreach (Point point in contour) {
				ip.PixelSetColor(imageId, point.X, point.Y, Color.Lime);
			}
		}

		/// <summary>
		/// Performs one step of outline tracing. It tests the neighbour in direction (direction - 2
		/// + turn + 9) % 9 of the current point and adds it only when it is a new marker pixel
		/// reached after an outside pixel. The + 9 keeps the index non-negative. Example: direction
		/// 0 and turn -1 give (0 - 2 - 1 + 9) % 9 = 6.
		/// </summary>
		private void NextContourPoint (int startX, int startY, ref int[,] directions, ref List<Point> contour, ref int index, ref int lastIndex, ref int turn, ref int direction, ref bool closed, ref bool outside, ref int maxX, ref int maxY, bool useColors = true)
		{
			if (closed) return;
			// Contour already full, so nothing more is added.
			if (lastIndex == intMaxContourPoints - 1) return;

			Point current = contour[index];
			int x = current.X + directions[(direction - 2 + turn + 9) % 9, 0];
			current = contour[index];
			int y = current.Y + directions[(direction - 2 + turn + 9) % 9, 1];
			// A neighbour inside the margin counts as outside, so tracing never reads past the
			// margin band.
			if (x < intMargin || x > intBmpWidth - intMargin - 1 || y < intMargin || y > intBmpHeight - intMargin - 1) {
				outside = true;
				return;
			}

			if (!IsMarkerPixel(bmp8Pixels, x, y, useColors, intBmpBitsPerPixel)) {
				outside = true;
				return;
			}
			// A marker pixel is only taken after an outside pixel has been seen, which keeps the
			// trace on the boundary instead of wandering inside the shape.
			if (!outside) return;

			bool isNew = true;
			// Looks back over at most the last 8 points for the same pixel, so short
			// back-and-forth steps don't add duplicates.
			for (int i = lastIndex; i > -1 && i > index - 8; i -= 1) {
				Point known = contour[i];
				if (known.X == x && known.Y == y) {
					isNew = false;
					break;
				}
			}
			if (!isNew) return;

			// Reaching the start pixel closes the outline.
			if (x == startX && y == startY) {
				closed = true;
				return;
			}

			// Appends the point, makes it current and widens the running maximum bounds.
			contour.Add(new Point(x, y));
			lastIndex = lastIndex + 1;
			index = lastIndex;
			if (maxX < x) maxX = x;
			if (maxY < y) maxY = y;
			if (lastIndex == intMaxContourPoints - 1) {
				closed = true;
				return;
			}
			// Commits the turn as the new direction and resets turn to -1 for the next step.
			direction = (direction - 2 + turn + 9) % 9;
			turn = -1;
		}

		/// <summary>
		/// Reads blue, green and red at x * bytesPerPixel, so the format needs at least 3 bytes per
		/// pixel. x and y are not range-checked, so callers must keep them inside the bitmap.
		/// </summary>
		private unsafe bool IsMarkerPixel (IntPtr[] rows, int x, int y, bool useColors, int bitsPerPixel)
		{
			byte* row = (byte*)rows[y].ToPointer();
			int bytesPerPixel = bitsPerPixel / 8;
			byte blue = row[x * bytesPerPixel];
			byte green = row[x * bytesPerPixel + 1];
			byte red = row[x * bytesPerPixel + 2];

			// Colour mode: the pixel counts if any configured colour is similar; null entries are
			// skipped, and an empty list returns false.
			if (useColors) {
				foreach (ColorDefinition definition in Setting.ValidColors) {
					if (definition != null && definition.Accel.GetSimilarRGB(red, green, blue)) return true;
				}
				return false;
			}

			// Grey mode: the weighted channel sum must be under an EmbeddedData limit. Red and
			// blue must each be within an EmbeddedData distance of green, so only near-neutral
			// pixels pass.
			if (!(EmbeddedData.GetFloat(14) * red + EmbeddedData.GetFloat(15) * green + EmbeddedData.GetFloat(16) * blue < EmbeddedData.GetFloat(17))) return false;
			if (Math.Abs(red - green) >= EmbeddedData.GetInt(17)) return false;
			return Math.Abs(blue - green) < EmbeddedData.GetInt(17);
		}

		/// <summary>
		/// Fits a minimal enclosing rectangle to the contour. It takes the convex hull, reverses
		/// its order and passes it to RotatingCalipers. The calipers give the corner points,
		/// height, width and angle, and the sizes are rounded to whole pixels.
		/// </summary>
		private void Crossmarker (List<Point> contour, out Point[] corners, out int width, out int height, out float angle, bool debug)
		{
			Selvatia.ConvexHull convexHull = new Selvatia.ConvexHull(contour, false, 0);
			convexHull.CalcConvexHull(Selvatia.ConvexHullThreadUsage.All);
			Point[] hullPoints = convexHull.GetResultsAsArrayOfPoint();
			Array.Reverse(hullPoints);

			RotatingCalipers calipers = new RotatingCalipers(hullPoints, hullPoints.Length);
			Point[] rectangle;
			calipers.GetSmallestRect(out rectangle);
			// In debug mode, the smallest rectangle is outlined in yellow by joining corner i to
			// corner (i + 1) % 4.
			if (debug) {
				for (int i = 0; i < 4; i += 1) {
					ip.DrawLine(imageId, rectangle[i].X, rectangle[i].Y, rectangle[(i + 1) % 4].X, rectangle[(i + 1) % 4].Y, 2, Color.Yellow, true);
				}
			}
			calipers.GetExtremesRect(out corners);

			float rectHeight, rectWidth, rectAngle;
			calipers.GetGeometry(out rectHeight, out rectWidth, out rectAngle);
			angle = rectAngle;
			height = (int)Math.Round(rectHeight);
			width = (int)Math.Round(rectWidth);
		}

		/// <summary>
		/// Nimmt Schwarzwerte raus bei vollem Rechteck
		/// </summary>
		private unsafe void RectangleBlackdots (Point[] corners, int width, int height, float angle, out long black, out Color maincolor)
		{
			// Copies the axis-aligned box between corners[0] and corners[2] into a clone and
			// rotates it back by angle on white. It then counts marker pixels in a window of the
			// fitted size centred in the clone. maincolor is the mean colour of those pixels.
			long red = 0;
			long green = 0;
			long blue = 0;
			black = 0;
			maincolor = Color.Lime;

			int cloneId = ip.CreateClonedPictureImageArea(imageId, corners[0].X, corners[0].Y, corners[2].X - corners[0].X, corners[2].Y - corners[0].Y);
			ip.RotateAngleBackColor(cloneId, angle, Color.White);
			int cloneWidth = ip.GetWidth(cloneId);
			int cloneHeight = ip.GetHeight(cloneId);

			// Debug only: crops the clone to the marker plus a margin and draws it at the page's
			// top-left corner for inspection.
			if (Setting.Debug) {
				if (angle > EmbeddedData.GetFloat(10) && angle > EmbeddedData.GetFloat(11)) {
					cloneWidth = cloneHeight;
					cloneHeight = ip.GetWidth(cloneId);
					ip.CropTop(cloneId, (int)((cloneHeight - (height + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
					ip.CropBottom(cloneId, (int)((cloneHeight - (height + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
					ip.CropLeft(cloneId, (int)((cloneWidth - (width + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
					ip.CropRight(cloneId, (int)((cloneWidth - (width + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
				} else {
					ip.CropTop(cloneId, (int)((cloneHeight - (width + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
					ip.CropBottom(cloneId, (int)((cloneHeight - (width + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
					ip.CropLeft(cloneId, (int)((cloneWidth - (height + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
					ip.CropRight(cloneId, (int)((cloneWidth - (height + EmbeddedData.GetInt(11))) / EmbeddedData.GetFloat(0)));
				}
				cloneWidth = ip.GetWidth(cloneId);
				cloneHeight = ip.GetHeight(cloneId);
				ip.DrawPictureImage(cloneId, imageId, 0, 0, cloneWidth, cloneHeight, InterpolationMode.Default);
			}

			IntPtr[] rows = ip.GetScanLines(cloneId);
			int spanY = width;
			int spanX = height;
			// For angles past both EmbeddedData thresholds the rectangle's width and height swap
			// roles in the rotated clone.
			if (angle > EmbeddedData.GetFloat(10) && angle > EmbeddedData.GetFloat(11)) {
				spanY = height;
				spanX = width;
			}
			int left = (int)Math.Max(EmbeddedData.GetDouble(0), Math.Round((cloneWidth - spanX) / EmbeddedData.GetFloat(0)));
			int top = (int)Math.Max(EmbeddedData.GetDouble(0), Math.Round((cloneHeight - spanY) / EmbeddedData.GetFloat(0)));
			// Clamped so the window never reads beyond the clone's rows or columns.
			int right = Math.Min(cloneWidth, left + spanX);
			int bottom = Math.Min(cloneHeight, top + spanY);
			int bitsPerPixel = ip.GetBitDepth(cloneId);
			int bytesPerPixel = bitsPerPixel / 8;

			for (int y = top; y < bottom; y += 1) {
				byte* row = (byte*)rows[y].ToPointer();
				for (int x = left; x < right; x += 1) {
					if (IsMarkerPixel(rows, x, y, true, bitsPerPixel)) {
						black = black + 1;
						int index = x * bytesPerPixel;
						blue += row[index];
						green += row[index + 1];
						red += row[index + 2];
						// In debug mode, counted pixels are overwritten in the clone so the drawn
						// copy shows what was counted.
						if (Setting.Debug) {
							row[index] = (byte)EmbeddedData.GetInt(18);
							row[index + 1] = (byte)EmbeddedData.GetInt(18);
							row[index + 2] = (byte)EmbeddedData.GetInt(18);
						}
					}
				}
			}

			if (Setting.Debug) ip.DrawPictureImage(cloneId, imageId, 0, 0, right - left, bottom - top, InterpolationMode.Default);

			// Prevents division by zero in the average; the caller then sees 1 instead of 0, which
			// still fails any positive fill threshold.
			if (black == 0) black = 1;
			// The sums are already taken, so the clone can be released before the colour is built.
			ip.ReleaseImage(cloneId);
			maincolor = Color.FromArgb((int)(red / black), (int)(green / black), (int)(blue / black));
		}

		/// <summary>
		/// Overwrites every marker-colour pixel in the rectangle of the target image with one fixed
		/// EmbeddedData byte value. Note that height comes before width in the parameters.
		/// </summary>
		private unsafe void FillMarkerPixels (int targetId, int left, int top, int height, int width, int bitsPerPixel)
		{
			IntPtr[] rows = ip.GetScanLines(targetId);
			int bytesPerPixel = bitsPerPixel / 8;
			int right = width + left;
			int bottom = height + top;
			for (int y = top; y < bottom; y += 1) {
				byte* row = (byte*)rows[y].ToPointer();
				for (int x = left; x < right; x += 1) {
					if (IsMarkerPixel(rows, x, y, true, bitsPerPixel)) {
						int index = x * bytesPerPixel;
						row[index] = (byte)EmbeddedData.GetInt(20);
						row[index + 1] = (byte)EmbeddedData.GetInt(20);
						row[index + 2] = (byte)EmbeddedData.GetInt(20);
					}
				}
			}
		}

		/// <summary>
		/// Searches the lower half of the image for a row whose weighted byte sum reaches lineWidth
		/// minus a proportional tolerance. It blanks lineHeight rows from there and returns the
		/// first row after them. If no row qualifies, it blanks from the row with the highest sum
		/// instead; ties go to the later row.
		/// </summary>
		private unsafe int RemoveHorizontalLine (int targetId, int lineWidth, int height, int unused, int lineHeight = 5)
		{
			IntPtr[] rows = ip.GetScanLines(targetId);
			int tolerance = (int)Math.Round(lineWidth / EmbeddedData.GetDouble(1) * EmbeddedData.GetDouble(2), 0);
			int threshold = lineWidth - tolerance;
			int stride = ip.GetStride(targetId);
			int maxSum = 0;
			int maxRow = -1;
			byte* row;

			for (int y = height / 2; y < height; y += 1) {
				int sum = 0;
				row = (byte*)rows[y].ToPointer();
				for (int i = 0; i < stride; i += 1) {
					sum += pixelWeights[row[i]];
				}
				maxSum = Math.Max(maxSum, sum);
				if (maxSum == sum) maxRow = y;
				if (sum < threshold) continue;

				// The loop reuses y, so the return value is the row after the blanked band.
				// Example: y 300, lineHeight 5 and height 400 blank rows 300 to 304 and return
				// 305.
				for (int end = height > y + lineHeight ? y + lineHeight : height; y < end; y += 1) {
					row = (byte*)rows[y].ToPointer();
					for (int i = 0; i < stride; i += 1) {
						row[i] = (byte)EmbeddedData.GetInt(20);
					}
				}
				return y;
			}

			int last = height > maxRow + lineHeight ? maxRow + lineHeight : height;
			for (; maxRow < last; maxRow += 1) {
				row = (byte*)rows[maxRow].ToPointer();
				for (int i = 0; i < stride; i += 1) {
					row[i] = (byte)EmbeddedData.GetInt(20);
				}
			}
			return maxRow;
		}

		/// <summary>
		/// Starts min at a large EmbeddedData value and max at 0; an empty array returns those
		/// start values unchanged.
		/// </summary>
		private void GetBoundingBox (Point[] points, out int minX, out int minY, out int maxX, out int maxY)
		{
			minX = EmbeddedData.GetInt(21);
			minY = EmbeddedData.GetInt(21);
			maxX = 0;
			maxY = 0;
			foreach (Point point in points) {
				if (minX > point.X) minX = point.X;
				if (maxX < point.X) maxX = point.X;
				if (minY > point.Y) minY = point.Y;
				if (maxY < point.Y) maxY = point.Y;
			}
		}

		/// <summary>
		/// Erases a marker by replacing its padded bounding box with a linear colour gradient
		/// between the box's edge pixels. This only runs when blnRemoveMarkers is set.
		/// </summary>
		private unsafe void SetRectangleFree (Point[] corners, bool horizontal)
		{
			if (!blnRemoveMarkers) return;

			int left, top, right, bottom;
			GetBoundingBox(corners, out left, out top, out right, out bottom);
			int padding = 3;
			// Kept within the page, so the box never reaches past a row or the last row.
			left = Math.Max(0, left - padding);
			right = Math.Min(intBmpWidth - 1, right + padding);
			top = Math.Max(0, top - padding);
			bottom = Math.Min(intBmpHeight - 1, bottom + padding);
			int bytesPerPixel = intBmpBitsPerPixel / 8;

			// Horizontal markers extend the box to the top or bottom page edge, depending on which
			// half they lie in.
			if (horizontal) {
				if (top < intBmpHeight / 2) {
					top = 0;
				} else {
					bottom = intBmpHeight;
				}
				for (int y = top; y < bottom; y += 1) {
					byte* row = (byte*)bmp8Pixels[y].ToPointer();
					for (int x = left; x < right; x += 1) {
						byte leftBlue = row[left * bytesPerPixel];
						byte leftGreen = row[left * bytesPerPixel + 1];
						byte leftRed = row[left * bytesPerPixel + 2];
						byte rightBlue = row[right * bytesPerPixel];
						byte rightGreen = row[right * bytesPerPixel + 1];
						byte rightRed = row[right * bytesPerPixel + 2];
						// Dividing by right - left - 1 reaches the right colour at x = right - 1.
						// Example: left 10, right 20, blue 100 and 190 give 100 + 90 / 9 * 5 = 150
						// at x 15.
						row[x * bytesPerPixel] = (byte)(Math.Round((float)(rightBlue - leftBlue) / (float)(right - left - 1) * (x - left)) + leftBlue);
						row[x * bytesPerPixel + 1] = (byte)(Math.Round((float)(rightGreen - leftGreen) / (float)(right - left - 1) * (x - left)) + leftGreen);
						row[x * bytesPerPixel + 2] = (byte)(Math.Round((float)(rightRed - leftRed) / (float)(right - left - 1) * (x - left)) + leftRed);
					}
				}
				return;
			}

			// Vertical markers extend to the left or right page edge. Each column is then blended
			// from its top row colour to its bottom row colour.
			if (left < intBmpWidth / 2) {
				left = 0;
			} else {
				right = intBmpWidth;
			}
			for (int y = top; y < bottom; y += 1) {
				byte* row = (byte*)bmp8Pixels[y].ToPointer();
				for (int x = left; x < right; x += 1) {
					int index = x * bytesPerPixel;
					byte topBlue = ((byte*)bmp8Pixels[top].ToPointer())[index];
					byte topGreen = ((byte*)bmp8Pixels[top].ToPointer())[index + 1];
					byte topRed = ((byte*)bmp8Pixels[top].ToPointer())[index + 2];
					byte bottomBlue = ((byte*)bmp8Pixels[bottom].ToPointer())[index];
					byte bottomGreen = ((byte*)bmp8Pixels[bottom].ToPointer())[index + 1];
					byte bottomRed = ((byte*)bmp8Pixels[bottom].ToPointer())[index + 2];
					row[index] = (byte)(Math.Round((float)(bottomBlue - topBlue) / (float)(bottom - top - 1) * (y - top)) + topBlue);
					row[index + 1] = (byte)(Math.Round((float)(bottomGreen - topGreen) / (float)(bottom - top - 1) * (y - top)) + topGreen);
					row[index + 2] = (byte)(Math.Round((float)(bottomRed - topRed) / (float)(bottom - top - 1) * (y - top)) + topRed);
				}
			}
		}
	}
}
