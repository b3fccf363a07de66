namespace de.solleNix.paperCMD.Api
{
    using System;
    using NLog;

    /// <summary>
    /// Carries one page's AnalyzeResult to event handlers. The same instance is passed on, not
    /// copied.
    /// </summary>
    public sealed class AnalyzeItemFinishedEventArgs : EventArgs
    {
        private readonly AnalyzeResult result;

        public AnalyzeResult Result => this.result;

        /// <summary>
        /// Constructor for AnalyzeResultEventArgs.
        /// </summary>
        /// <param name="result">The analyze result.</param>
        internal AnalyzeItemFinishedEventArgs(AnalyzeResult result)
        {
            this.result = result;
        }

        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
