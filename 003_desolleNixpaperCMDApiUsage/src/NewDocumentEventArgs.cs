/*
 * Carries what a handler needs to build and file the document that starts at a page: the page
 * result, the splitter index and filings chosen for it, and the naming settings. It also carries
 * the shared imaging instance, both retry folder paths and the setting name, the same kinds of
 * values that MyFilingDocument's constructor and Export take.
 */
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;
using System.Collections.Generic;
using System.Linq;
namespace de.solleNix.paperCMD.Api.Usage
{
    public class NewDocumentEventArgs
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly SplitterIndexToFilings _assignedSplitterIndexToFilings;
        private readonly MyPageResult _pageResult;
        private readonly GdPictureImaging gdp;
        private readonly string _retryFolder;
        private readonly string _localRetryFolder;
        private readonly string _settingName;
        /// <summary>
        /// Holds a copy taken at construction, so later changes to the caller's collection do not
        /// show here.
        /// </summary>
        private readonly IReadOnlyCollection<IBaseNamingSetting> baseNamingSettings;

        public SplitterIndexToFilings AssignedSplitterIndexToFilings
        {
            get
            {
                return _assignedSplitterIndexToFilings;
            }
        }

        public MyPageResult PageResult
        {
            get
            {
                return _pageResult;
            }
        }

        public IReadOnlyCollection<IBaseNamingSetting> BaseNamingSettings
        {
            get => baseNamingSettings;
        }

        public string RetryFolder
        {
            get
            {
                return _retryFolder;
            }
        }

        public string LocalRetryFolder
        {
            get
            {
                return _localRetryFolder;
            }
        }

        public string SettingName
        {
            get
            {
                return _settingName;
            }
        }

        public GdPictureImaging Gdp
        {
            get
            {
                return gdp;
            }
        }

        public NewDocumentEventArgs (MyPageResult pageResult, SplitterIndexToFilings assignedSplitterIndexToFilings, IReadOnlyCollection<IBaseNamingSetting> baseNamingSettings, GdPictureImaging gdp, string retryFolder, string localRetryFolder, string settingName)
        {
            _pageResult = pageResult;
            _assignedSplitterIndexToFilings = assignedSplitterIndexToFilings;
            // ToList copies the settings into a new list before wrapping it; a null collection
            // throws ArgumentNullException.
            this.baseNamingSettings = new System.Collections.ObjectModel.ReadOnlyCollection<IBaseNamingSetting>(baseNamingSettings.ToList());
            _retryFolder = retryFolder;
            _localRetryFolder = localRetryFolder;
            _settingName = settingName;
            // The imaging instance is passed on and not owned: these arguments never release it.
            this.gdp = gdp;
        }
    }
}
