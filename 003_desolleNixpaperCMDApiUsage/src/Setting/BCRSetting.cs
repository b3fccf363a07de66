/*
 * Holds barcode recognition options for one area: the area index (default -1), a search rectangle,
 * the reader type, whether the barcode page is deleted, and the Guid of a validation setting. The
 * copy constructor copies each value, and a null source leaves the defaults in place.
 */
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using System;
using System.Drawing;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class BCRSetting
    {
        #region Private Fields

        int area = -1;

        /// <summary>
        /// The default rectangle sits at the origin with a width and height of 1.
        /// </summary>
        RectangleF searchArea = new RectangleF(0, 0, 1, 1);

        BarcodeReaderType barcodeType;

        bool deleteBarcodePage = false;

        /// <summary>
        /// Until it is set this is Guid.Empty, the same identifier that
        /// BarcodeValidationSetting.EMPTY carries.
        /// </summary>
        Guid validationSettingIdentifier;
        #endregion Private Fields

        #region Public Properties

        public int Area { get => area; set => area = value; }

        public RectangleF SearchArea { get => searchArea; set => searchArea = value; }

        public BarcodeReaderType BarcodeType { get => barcodeType; set => barcodeType = value; }

        public bool DeleteBarcodePage { get => deleteBarcodePage; set => deleteBarcodePage = value; }

        public Guid ValidationSettingIdentifier { get => validationSettingIdentifier; set => validationSettingIdentifier = value; }

        #endregion Public Properties

        #region Public Constructors

        public BCRSetting()
        {
        }

        public BCRSetting(BCRSetting copy)
        {
            // A null source is not an error and gives an object that holds only the defaults.
            if (copy == null)
            {
                return;
            }
            Area = copy.Area;
            // RectangleF and Guid are structs, so the copy does not share these values with the
            // source.
            SearchArea = copy.SearchArea;
            BarcodeType = copy.BarcodeType;
            DeleteBarcodePage = copy.DeleteBarcodePage;
            ValidationSettingIdentifier = copy.ValidationSettingIdentifier;
        }

        #endregion Public Constructors
    }
}
