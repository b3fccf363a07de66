using System;
using System.Drawing;
using NLog;
using de.solleNix.paperCMD.Api.Common;

namespace de.solleNix.paperCMD.HCL
{
    #region RGBFromHCLAccelerator
    /// <summary>
    /// A class to accelerate the detection of similar RGB pixels
    /// from a base RGB pixel.
    /// </summary>
    sealed class RGBfromHCLAccelerator
    {
        #region protected members
        /// <summary>
        /// One bit for each of the 16,777,216 RGB triples, 2,097,152 bytes in all. That is exactly
        /// a 1024 x 512 image at 4 bytes per pixel, the shape used to load and save it.
        /// </summary>
        byte[] SimilarRGB;
        static private Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor
        internal RGBfromHCLAccelerator()
        {
            SimilarRGB = new byte[512 * 256 * 32 * 4 / 8]; //One bit / RGB, no 4th byte
        }
        #endregion

        #region Private Methods
        void SetSimilarRGB(byte R, byte G, byte B)
        {
            byte i = 1;
            i <<= (B % 8);
            // Byte R * 8192 + G * 32 + B / 8, bit B % 8. For example, (1, 2, 17) maps to byte
            // 8258, bit 1.
            SimilarRGB[R * 256 * 32 + G * 32 + B / 8] |= i;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Return true if the RGB pixel is similar to base RGB (0 for 
        /// misssing, 1 for present)
        /// </summary>
        /// <param name="pixelRGB">The RGB Pixel to test</param>
        internal bool GetSimilarRGB(Color pixelRGB)
        {
            return GetSimilarRGB(pixelRGB.R, pixelRGB.G, pixelRGB.B);
        }
        /// <summary>
        /// Return true if the RGB pixel is similar to base RGB (0 for 
        /// misssing, 1 for present)
        /// </summary>
        /// <param name="r">Red Value</param>
        /// <param name="g">Green Value</param>
        /// <param name="b">Blue Value</param>
        internal bool GetSimilarRGB(byte r, byte g, byte b)
        {
            return ((SimilarRGB[r * 256 * 32 + g * 32 + b / 8] & (1 << (b % 8))) > 0);
        }

        /// <summary>
        /// Generate the accelerator.
        /// </summary>
        /// <param name="baseColor">The base color</param>
        /// <param name="Tolerance">The tolerance</param>
        /// <param name="ProgressCallBack">By how much we move the progress bar</param>
        /// <param name="GreyDistance">The grey distance (Theta min from 1 to 20</param>
        internal void GenerateFromRGB(Color baseColor, double Tolerance, Action<int> ProgressCallBack, double GreyDistance)
        {
            // Reallocating clears bits from any earlier generation.
            SimilarRGB = new byte[512 * 256 * 32 * 4 / 8];
            HCLColor source = HCLColor.FromRGB(baseColor);
            for (int r = 0; r < 256; r++)
            {
                for (int g = 0; g < 256; g++)
                {
                    // Reports 0 to 99, called once per (r, g) pair, 65,536 times in total.
                    ProgressCallBack(r * 100 / 256);
                    for (int b = 0; b < 256; b++)
                    {
                        // Tests all 16.7 million colours. The comparison is strict, so a colour
                        // exactly at Tolerance is excluded.
                        if (source.GetDHCL(HCLColor.FromRGB((byte)r, (byte)g, (byte)b), GreyDistance) < Tolerance)
                            SetSimilarRGB((byte)r, (byte)g, (byte)b);
                    }
                }
            }
        }

        internal void GenerateRainbow(int GreyDistance)
        {
            SimilarRGB = new byte[512 * 256 * 32 * 4 / 8];
            for (int i = 0; i < 256; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    for (int k = 0; k < 256; k++)
                    {
                        // Sets every colour where some pair of channels differs by more than
                        // GreyDistance, so near-greys stay clear. With 0, only exact greys stay
                        // clear.
                        if (Math.Abs(i - k) > GreyDistance || Math.Abs(i - j) > GreyDistance || Math.Abs(k - j) > GreyDistance)
                            SetSimilarRGB((byte)i, (byte)j, (byte)k);
                    }
                }
            }
        }

        /// <summary>
        /// Load an accelerator file.
        /// </summary>
        /// <param name="P">The image Processor</param>
        /// <param name="FileName">The file Name</param>
        internal int LoadFromFile(IImageProcessor P, string FileName)
        {
            // Returns 0 on failure, otherwise the image id, which the caller keeps to save into
            // later.
            int pcID;
            pcID = P.CreatePictureImageFromFile(FileName);
            if (pcID == 0) return 0;
            //ok Let's verify
            if (P.GetWidth(pcID) != 1024 || P.GetHeight(pcID) != 512 || P.GetBitDepth(pcID) != 32) 
            { 
                P.ReleaseImage(pcID);
                return 0;
            }

            // A nonzero return from GetPixelArrayByte is treated as failure.
            if (P.GetPixelArrayByte(pcID, ref SimilarRGB, 0, 0, 1024, 512) != 0)
            {
                P.ReleaseImage(pcID);
                return 0;
            }
            return pcID;
        }

        /// <summary>
        /// Save an accelerator to a File.
        /// </summary>
        /// <param name="P">the image Processor</param>
        /// <param name="FileName">the file name</param>
        /// <param name="ImageID">the imageID (0 = create, != 0 = keep)</param>
        internal int SaveToFile(IImageProcessor P, string FileName, int ImageID)
        {
            int pcID = ImageID;
            if (ImageID == 0)
            {
                pcID = P.CreateNewPictureImage(1024, 512, 32, Color.Black); // No alpha;
                // If creation fails, the 0 passed in is returned.
                if (pcID == 0) return ImageID;
            }
            P.SetPixelArrayByte(pcID, SimilarRGB, 0, 0, 1024, 512);
            // SaveAsTIFF returning 0 means success. The id is returned so later saves reuse the
            // image, and 0 signals failure; an image created here is then released.
            if (P.SaveAsTIFF(pcID, FileName) == 0) return pcID;
            if (ImageID == 0) P.ReleaseImage(pcID);
            return 0;
        }
        #endregion
    }
    #endregion
}
