namespace de.solleNix.paperCMD.Api.Usage
{
    using System.Collections.Generic;
    using System.Linq;
    using NLog;
    using de.solleNix.paperCMD.Api.Usage.Setting;
    using de.solleNix.paperCMD.Api.Usage.Validation;

    /// <summary>
    /// The result of the barcode recognition process.
    /// </summary>
    public class BarcodeResult
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private readonly bool isValid;
        /// <summary>
        /// Holds an entry only for areas judged valid, so a missing key reads as false.
        /// </summary>
        private IDictionary<int, bool> validBarcodesInArea = new Dictionary<int, bool>();
        /// <summary>
        /// Holds the surviving barcodes per area. This includes areas that have no validator, whose
        /// barcodes are all kept.
        /// </summary>
        private readonly Dictionary<int, List<BarcodeRectangle>> validRectangles = new Dictionary<int, List<BarcodeRectangle>>();

        private readonly List<BarcodeRectangle> barcodeRectangles;

        /// <summary>
        /// Has the page a barcode.
        /// </summary>
        public bool HasBarcode
        {
            get
            {
                return this.barcodeRectangles.Count > 0;
            }
        }

        /// <summary>
        /// Is there at least one barcode regarded as valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
        }

        /// <summary>
        /// The largest area a barcode was found in, or -1 if no barcode was found.
        /// </summary>
        public int MaxArea
        {
            get;
            private set;
        } = -1;

        /// <summary>
        /// Gets an entry only for areas where at least one barcode survived validation.
        /// </summary>
        private readonly Dictionary<int, bool> deletePageInArea = new Dictionary<int, bool>();
        private bool barcodePageShouldBeDeleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeResult"/> class.
        /// </summary>
        public BarcodeResult(IEnumerable<BarcodeRectangle> barcodeRectangles, System.Collections.Generic.Dictionary<int, IValidator> areaBarcodeValidators, List<BCRSetting> barcodeRecognitionSettings)
        {
            this.barcodeRectangles = barcodeRectangles.ToList();

            // With no barcodes, IsValid stays false, MaxArea stays -1 and every per-area query
            // returns false or an empty list.
            if (this.barcodeRectangles.Count == 0)
            {
                return;
            }

            // ToLookup yields each area once, so the Add into deletePageInArea further down cannot
            // meet a duplicate key.
            var areaGroups = barcodeRectangles.OrderBy(b => b.Area).ToLookup(p => p.Area, p => p);
            foreach (var areaGroup in areaGroups)
            {
                List<BarcodeRectangle> areaBarcodeRectangles = new List<BarcodeRectangle>(areaGroup.ToList());

                int currentArea = areaGroup.Key;
                MaxArea = System.Math.Max(MaxArea, currentArea);

                // An area without a validator counts as valid and keeps all of its barcodes. It
                // never gets a deletion entry.
                if (!areaBarcodeValidators.TryGetValue(currentArea, out var validator))
                {
                    this.validRectangles[currentArea] = areaBarcodeRectangles;
                    this.validBarcodesInArea[currentArea] = true;
                    logger.Debug($"No validator found for Area {currentArea}");
                    continue;
                }

                var rr = new RecognitionResult()
                {
                    BarcodeRectangles = areaBarcodeRectangles,
                };

                // The validator can drop barcodes from rr.BarcodeRectangles. The list read back
                // from it is the validated set.
                validator.Validate(rr, new ValidationResult());

                areaBarcodeRectangles = rr.BarcodeRectangles;

                this.validRectangles[currentArea] = areaBarcodeRectangles;

                if (areaBarcodeRectangles.Count > 0)
                {
                    this.validBarcodesInArea[currentArea] = true;
                    // First() throws InvalidOperationException unless barcodeRecognitionSettings
                    // has an entry for every validated area that keeps a barcode.
                    this.deletePageInArea.Add(currentArea, barcodeRecognitionSettings.First(bc => bc.Area == currentArea).DeleteBarcodePage);
                }

                logger.Info($"Validation for area {currentArea} returned {areaBarcodeRectangles.Count > 0}");
            }

            this.isValid = this.validBarcodesInArea.Any(v => v.Value);
        }

        /// <summary>
        /// Delete first page upon move to filing.
        /// </summary>
        public bool ShouldPageBeDeletedInArea(int area)
        {
            // Areas without a surviving validated barcode report false.
            this.deletePageInArea.TryGetValue(area, out bool shouldDelete);

            return shouldDelete;
        }

        /// <summary>
        /// Delete first page upon move to filing.
        /// </summary>
        public bool BarcodePageShouldBeDeleted
        {
            get
            {
                return this.barcodePageShouldBeDeleted;
            }

            set
            {
                this.barcodePageShouldBeDeleted = value;
            }
        }

        /// <summary>
        /// Returns true if all validators for the given area returned at least one valid barcode.
        /// </summary>
        public bool IsValidBarcodeInArea(int area)
        {
            this.validBarcodesInArea.TryGetValue(area, out bool res);

            return res;
        }

        /// <summary>
        /// Retrieves all valid barcodes for the given area.
        /// </summary>
        public List<BarcodeRectangle> ValidBarcodeRectanglesInArea(int area)
        {
            if (!this.validRectangles.TryGetValue(area, out List<BarcodeRectangle> ret))
            {
                ret = new List<BarcodeRectangle>();
            }

            // Hands out a copy, so callers cannot change the stored list.
            return new List<BarcodeRectangle>(ret);
        }
    }
}
