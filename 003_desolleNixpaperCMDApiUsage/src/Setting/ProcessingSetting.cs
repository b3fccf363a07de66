/*
 * Bundles what one processing run needs: OCR settings for document references, filings for
 * unrecognized documents and the local cache, per-area filings, naming, barcode, validation and
 * separation settings. Filings are held twice: as objects in XmlIgnore properties, which XML
 * serialization skips, and as names, which it keeps. ApplyFilings turns the names back into
 * objects from a list of available filings. The public constructor checks the required arguments,
 * records each filing's name next to the object, and copies the given collections into the
 * instance's own lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using de.solleNix.paperCMD.Api.Setting;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class ProcessingSetting
    {
        /// <summary>
        /// The lists start empty, so the getters return null only if a setter assigns null.
        /// </summary>
        private List<IDocumentReferenceAreaOCRSetting> documentReferenceOcrSettings = new List<IDocumentReferenceAreaOCRSetting>();

        public List<IDocumentReferenceAreaOCRSetting> DocumentReferenceOcrSettings
        {
            get { return documentReferenceOcrSettings; }
            set
            {
                documentReferenceOcrSettings = value;
            }
        }

        private bool  separateEachPageAsDocument = false;

        public bool SeparateEachPageAsDocument
        {
            get
            {
                return separateEachPageAsDocument;
            }
            set
            {
                separateEachPageAsDocument = value;
            }
        }

        private IFiling notRecognizedFilingSetting;

        [System.Xml.Serialization.XmlIgnore]
        public IFiling NotRecognizedFilingSetting
        {
            get
            {
                return notRecognizedFilingSetting;
            }
            set
            {
                notRecognizedFilingSetting = value;
            }
        }

        private string notRecognizedFilingName;

        public string NotRecognizedFilingName
        {
            get
            {
                return notRecognizedFilingName;
            }
            set
            {
                notRecognizedFilingName = value;
            }
        }

        private IFiling localCacheFilingSetting;

        [System.Xml.Serialization.XmlIgnore]
        public IFiling LocalCacheFilingSetting
        {
            get
            {
                return localCacheFilingSetting;
            }
            set
            {
                localCacheFilingSetting = value;
            }
        }

        private string localCacheFilingName;

        public string LocalCacheFilingName
        {
            get
            {
                return localCacheFilingName;
            }
            set
            {
                localCacheFilingName = value;
            }
        }

        private List<IBaseNamingSetting> baseNamingSettings = new List<IBaseNamingSetting>();

        public List<IBaseNamingSetting> BaseNamingSettings
        {
            get
            {
                return this.baseNamingSettings;
            }
            set
            {
                this.baseNamingSettings = value;
            }
        }

        private List<IDocumentReferenceValidationSetting> referenceValidationSettings = new List<IDocumentReferenceValidationSetting>();

        public List<IDocumentReferenceValidationSetting> ReferenceValidationSettings
        {
            get
            {
                return this.referenceValidationSettings;
            }
            set
            {
                this.referenceValidationSettings = value;
            }
        }

        private List<ResultValidationSetting> resultValidationSettings = new List<ResultValidationSetting>();

        public List<ResultValidationSetting> ResultValidationSettings
        {
            get { return resultValidationSettings; }
            set { resultValidationSettings = value; }
        }

        private List<de.solleNix.paperCMD.IO.AreaToSplitterIndexToFilings> areaFilings = new List<de.solleNix.paperCMD.IO.AreaToSplitterIndexToFilings>();

        public List<de.solleNix.paperCMD.IO.AreaToSplitterIndexToFilings> AreaFilings
        {
            get
            {
                return areaFilings;
            }
            set
            {
                areaFilings = value;
            }
        }

        private List<BCRSetting> barcodeRecognitionSettings = new List<BCRSetting>();

        public List<BCRSetting> BarcodeRecognitionSettings
        {
            get { return barcodeRecognitionSettings; }
            set
            {
                barcodeRecognitionSettings = value;
            }
        }

        private List<IRecognitionResultValidationSetting> validationSettings = new List<IRecognitionResultValidationSetting>();

        public List<IRecognitionResultValidationSetting> ValidationSettings
        {
            get { return validationSettings; }
            set { validationSettings = value; }
        }

        /// <summary>
        /// May stay null, since neither the constructor nor ApplyFilings checks it.
        /// </summary>
        private SeparationTemplateSetting separationTemplateSetting = null;

        public SeparationTemplateSetting SeparationTemplateSetting
        {
            get { return separationTemplateSetting; }
            set { separationTemplateSetting = value; }
        }

        /// <summary>
        /// Private, so code outside the class must go through the public constructor and its
        /// argument checks.
        /// </summary>
        private ProcessingSetting()
        {
        }

        /// <summary>
        /// Every name lookup uses Enumerable.First, so a name with no matching FilingName in
        /// filings throws InvalidOperationException. When names are duplicated, the earliest filing
        /// in the list wins.
        /// </summary>
        public void ApplyFilings(List<IFiling> filings)
        {
            foreach (AreaToSplitterIndexToFilings areaToColorFilings in this.AreaFilings)
            {
                SplitterIndexToFilings colorFilings = areaToColorFilings.ColorToFilings;
                // Walks FilingNames by index and writes the resolved filing into Filings at the
                // same index, so position i in both refers to the same filing. Names ["A", "B"]
                // put filing A at 0 and filing B at 1.
                for (int i = 0; i < colorFilings.FilingNames.Count; i++)
                {
                    string filingName = colorFilings.FilingNames[i];
                    colorFilings.Filings[i] = filings.First(f => f.FilingName == filingName); ;
                }
            }
            // These two names are the ones the public constructor recorded, so a setting built
            // there resolves to filings with the same names it was given.
            this.NotRecognizedFilingSetting = filings.First(f => f.FilingName == NotRecognizedFilingName);
            this.LocalCacheFilingSetting = filings.First(f => f.FilingName == LocalCacheFilingName);

            for(int i = 0; i < this.ReferenceValidationSettings.Count; i++)
            {
                IDocumentReferenceValidationSetting refValidateSetting = this.ReferenceValidationSettings[i];
                // Each reference validation gets its failure filing by
                // ValidationFailureFilingName, which replaces whatever FailureFiling held before.
                refValidateSetting.FailureFiling = filings.First(f => f.FilingName == refValidateSetting.ValidationFailureFilingName);
            }
            // Result validations are stored by identifier and failure filing name as well.
            foreach (ResultValidationSetting resultValidationSetting in this.ResultValidationSettings)
            {
                resultValidationSetting.FailureFiling = filings.First(f => f.FilingName == resultValidationSetting.ValidationFailureFilingName);
                // Settings is rebuilt only when identifiers exist; with none, the current Settings
                // list is left as it is. The lookup keeps the identifier order, so identifiers [B,
                // A] give [setting B, setting A]. An identifier missing from ValidationSettings
                // throws.
                if (resultValidationSetting.SettingIdentifiers.Count > 0)
                    resultValidationSetting.Settings = resultValidationSetting.SettingIdentifiers.Select(id => this.ValidationSettings.First(v => v.Identifier == id)).ToList();
            }
        }

        public ProcessingSetting(
            List<ResultValidationSetting> resultValidationSettings,
            List<IDocumentReferenceAreaOCRSetting> documentReferenceOcrSettings,
            IFiling notRecognizedFilingSetting,
            IFiling localCacheFilingSetting,
            IEnumerable<AreaToSplitterIndexToFilings> areaFilingSettings,
            IEnumerable<IBaseNamingSetting> baseNamingSettings,
            IEnumerable<BCRSetting> barcodeRecognitionSettings,
            IEnumerable<IRecognitionResultValidationSetting> validationSettings,
            SeparationTemplateSetting separationTemplateSetting,
            bool separatEachPageAsDocument)
        {
            // documentReferenceOcrSettings must not be null but may be empty; the Count check only
            // skips an empty AddRange.
            if (documentReferenceOcrSettings == null)
            {
                throw new ArgumentNullException(nameof(documentReferenceOcrSettings));
            }
            if (documentReferenceOcrSettings.Count > 0)
            {
                DocumentReferenceOcrSettings.AddRange(documentReferenceOcrSettings);
            }
            // The filing name is stored right after the object so that ApplyFilings can find the
            // same filing again by name.
            this.NotRecognizedFilingSetting = notRecognizedFilingSetting ?? throw new ArgumentNullException(nameof(notRecognizedFilingSetting));
            this.NotRecognizedFilingName = notRecognizedFilingSetting.FilingName;
            // A filing without FileHandling is rejected, and the exception names "FileHandling" as
            // its parameter. The cache filing below is checked the same way.
            if(this.NotRecognizedFilingSetting.FileHandling == null)
            {
                throw new ArgumentNullException("FileHandling");
            }
            this.LocalCacheFilingSetting = localCacheFilingSetting ?? throw new ArgumentNullException(nameof(localCacheFilingSetting));
            this.LocalCacheFilingName = localCacheFilingSetting.FilingName;
            if(this.LocalCacheFilingSetting.FileHandling == null)
            {
                throw new ArgumentNullException("FileHandling");
            }
            // Area filings are required, while the other collections below may be null and then
            // add nothing. Elements are added to this instance's own lists, so later changes to
            // the caller's collections do not reach it. The element objects themselves are shared.
            this.AreaFilings.AddRange(areaFilingSettings ?? throw new ArgumentNullException(nameof(areaFilingSettings)));
          this.BaseNamingSettings.AddRange(baseNamingSettings ?? Enumerable.Empty<BaseNamingSetting>());
          this.BarcodeRecognitionSettings.AddRange(barcodeRecognitionSettings ?? Enumerable.Empty<BCRSetting>());
            this.SeparateEachPageAsDocument = separatEachPageAsDocument;
            // The constructor does not call ApplyFilings, so FailureFiling and Settings on these
            // entries stay as the caller left them.
            this.ResultValidationSettings.AddRange(resultValidationSettings ?? Enumerable.Empty<ResultValidationSetting>());
            this.ValidationSettings.AddRange(validationSettings ?? Enumerable.Empty<IRecognitionResultValidationSetting>());
            this.SeparationTemplateSetting = separationTemplateSetting;
        }
    }
}
