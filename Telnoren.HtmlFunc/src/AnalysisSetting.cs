namespace Telnoren.HtmlFunc
{
    /// <summary>
    /// Process-wide analysis settings.
    /// </summary>
    public static class AnalysisSetting
    {
        private static bool _throwAnalysisExceptions = true;
        /// <summary>
        /// True: a bad marker stops the analysis with its exception. False: the bad marker is
        /// skipped and the rest of the page is still analysed.
        /// </summary>
        public static bool ThrowAnalysisExceptions
        {
            get { return AnalysisSetting._throwAnalysisExceptions; }
            set { AnalysisSetting._throwAnalysisExceptions = value; }
        }
    }
}
