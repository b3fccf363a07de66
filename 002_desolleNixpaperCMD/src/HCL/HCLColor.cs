/*
 * Holds a colour as hue, chroma and luminance, converts RGB bytes into that form, and scores a
 * pixel's distance from this colour, returning double.MaxValue for pixels too grey or too dark so
 * that any tolerance test rejects them.
 */
using System;
using System.Drawing;
using NLog;

namespace de.solleNix.paperCMD.HCL
{
    /// <summary>
    /// Wrapper class for HCLColor
    /// </summary>
    sealed class HCLColor
    {
		#region protected members
		static private Logger logger = NLog.LogManager.GetCurrentClassLogger();
		#endregion

		#region public properties
		public double H { get; private set; }
        public double C { get; private set; }
        public double L { get; private set; }
        #endregion


        #region Constructors
        public HCLColor() : this(0, 0, 0)
        { }

        public HCLColor(double H, double C, double L)
        {
            this.H = H;
            this.C = C;
            this.L = L;
        }
        #endregion

        #region Public Methodes
        /// <summary>
        /// The result grows with the luminance gap and with the gap between the two chroma values
        /// set at angle theta, as in the law of cosines; a hue gap of 180 gives DH 120 and theta π,
        /// while 0 or 360 give 0.
        /// </summary>
        public double GetDHCL(HCLColor pixel, double GreyDistance)
        {
            double WL = 2.4456;
            double B = 2.46;
            if (pixel.C < GreyDistance) return Double.MaxValue; //Pixel is too grey, not correct

            // Only pixels more than 25 below this colour's luminance are rejected; brighter ones
            // are still scored.
            if (pixel.L < this.L - 25.0) return Double.MaxValue;// Pixel is too dark

            double DL = Math.Abs(pixel.L - this.L);
            double DH = 120.0 * Math.Sin(Math.PI * (Math.Abs(pixel.H - this.H) / 360.0));
            double DC = Math.Abs(pixel.C - this.C);
            double S = DH + B * ((this.C * pixel.C + 1.0) / (this.C * pixel.C + 0.001));
            double theta = Math.PI * DH / 120.0;
            double DE = Math.Sqrt(WL * DL * (WL * DL) + S * (pixel.C * pixel.C + this.C * this.C - 2.0 * pixel.C * this.C * Math.Cos(theta)));
            return DE;
        }

        public static HCLColor FromRGB(Color RGB)
        {
            return FromRGB(RGB.R, RGB.G, RGB.B);
        }

        /// <summary>
        /// Red (255,0,0) traces to m 0, f 1, L 127.5, C 170 and hue 0; grey (128,128,128) gives C 0
        /// and L 64.
        /// </summary>
        public static HCLColor FromRGB(byte R, byte G, byte B)
        {
            double r = R;
            double g = G;
            double b = B;

            double n = 100.0;
            double p = 3.0;

            double m = Math.Min(r, Math.Min(g, b));
            double M = Math.Max(r, Math.Max(g, b));

            //Luminance
            if (M == 0) M = Double.Epsilon;

            // Black makes M zero, so it is first nudged to the smallest double; m / M is then 0
            // and f is 1.
            double f = Math.Exp((m / M) * (1 / n) * p);
            double L = (f * M + (1.0 - f) * m) / 2.0;

            //Chroma
            double crb = Math.Abs(r - g);
            double crg = Math.Abs(g - b);
            double crr = Math.Abs(b - r);
            double C = f * (crb + crg + crr) / 3.0;

            //Hue
            double temp;
            // When R equals G the divisor gets Double.Epsilon so that it is not zero; with G above
            // B this gives about 90 degrees, which the branch below scales to 60.
            if (R == G) temp = Math.Atan(((g - b) / ((r - g) + Double.Epsilon)));
            else temp = Math.Atan(((g - b) / ((r - g))));
            double dH = temp * (180.0 / Math.PI);
			double temp2 = dH;
            if (r - g >= 0 && g - b > 0) temp2 = (2.0 / 3.0) * dH;
            if (r - g >= 0 && g - b < 0) temp2 = (4.0 / 3.0) * dH;
            if (r - g < 0 && g - b > 0) temp2 = 180 + (4.0 / 3.0) * dH;
            if (r - g < 0 && g - b <= 0) temp2 = (3.0 / 4.0) * dH - 180.0;

            return new HCLColor(temp2, C, L);
        }
        #endregion
    }
}
