namespace De.Lantavo.GraphicsEngine
{
    using System;
    /// <summary>
    /// Counts the grey levels of one page and hands them to the callback.
    /// </summary>
    public class LantavoGffCommandParameterHistogram : LantavoGffCommandParameter
    {
        public LantavoGffCommandParameterHistogram(LantavoGffCommandPriority priority, string inputFile, int pageIndex, object tag, Action<long[]> histogramCallback)
            : base(priority, inputFile, tag)
        {
            PageIndex = pageIndex;
            HistogramCallback = histogramCallback;
        }
        public override LantavoGffCommandType CommandType
        {
            get { return LantavoGffCommandType.HistogramCalculation; }
        }
        public int PageIndex { get; }
        public Action<long[]> HistogramCallback { get; }
    }
}
