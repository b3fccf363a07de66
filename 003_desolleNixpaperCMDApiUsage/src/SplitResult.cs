/*
 * Reports whether a document was split, together with the mapping from splitter index to filings.
 * The split flag is readonly and is set only by a constructor, while the mapping can be replaced
 * later. The mapping starts as a new empty SplitterIndexToFilings.
 */
using de.solleNix.paperCMD.IO;
using NLog;

namespace de.solleNix.paperCMD.Api.Usage
{
    #region Internal Classes

    internal sealed class SplitResult
    {
        #region Private Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly bool isSplitted;

        private SplitterIndexToFilings assignedSplitterIndexToFilings = new SplitterIndexToFilings();

        #endregion Private Fields

        #region Public Properties

        internal bool IsSplitted { get => isSplitted; }

        internal SplitterIndexToFilings AssignedSplitterIndexToFilings { get => assignedSplitterIndexToFilings; set => assignedSplitterIndexToFilings = value; }

        #endregion Public Properties

        #region Internal Constructors

        /// <summary>
        /// The call chains to the one-argument constructor first and then replaces the default
        /// mapping; passing null here leaves the mapping null.
        /// </summary>
        internal SplitResult(bool isSplitted, SplitterIndexToFilings splitterIndexToFilings) : this(isSplitted)
        {
            AssignedSplitterIndexToFilings = splitterIndexToFilings;
        }

        #endregion Internal Constructors

        #region Internal Constructors

        internal SplitResult(bool isSplitted)
        {
            this.isSplitted = isSplitted;
        }

        #endregion Internal Constructors
    }

    #endregion Internal Classes
}
