/*
 * Pairs the OCR text of a page region with the rectangle it came from. Two results are equal when
 * they refer to the same rectangle object and hold equal text.
 */
using de.solleNix.paperCMD.Common;
using GdPicture14;
using System;
using System.Runtime.CompilerServices;
namespace de.solleNix.paperCMD.Api.Usage
{
    public class OCRResult
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ColoredRectangle _coloredRectangle;
        internal ColoredRectangle ColoredRectangle
        {
            get
            {
                return _coloredRectangle;
            }
        }

        private string _result;
        internal string Result
        {
            get
            {
                return _result;
            }

            set
            {
                _result = value;
            }
        }

        public OCRResult(ColoredRectangle coloredRectangle, string result)
        {
            _coloredRectangle = coloredRectangle;
            Result = result;
        }

        /// <summary>
        /// Combines the hashes with the constants 17 and 23 and skips null parts. With both parts
        /// null the hash is 17, which matches the placeholder created by MyPageResult.OCRResults
        /// when its text is empty.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            if (ColoredRectangle != null)
            {
                hash = hash * 23 + ColoredRectangle.GetHashCode();
            }
            if (Result != null)
            {
                hash = hash * 23 + Result.GetHashCode();
            }
            return hash;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is OCRResult other))
            {
                return false;
            }

            // Casting to object forces a reference comparison even if ColoredRectangle defines its
            // own ==, while the text is compared by value.
            return (object)ColoredRectangle == (object)other.ColoredRectangle && Result == other.Result;
        }
    }
}
