namespace De.Lantavo.GraphicsEngine.Fca
{
    using De.Lantavo.Common;
    using De.Lantavo.Common.Model;
    using Ninject;
    using System;
    public class LantavoFilterChainManager : ILantavoFilterChainManager
    {
        /// <summary>
        /// The share of the pixels that the black and the white point may each cut off.
        /// </summary>
        private const double _clippedShare = 0.005;
        private readonly ILantavoGraphicsCoreCommandManager _graphicsCoreCommandManager;
        [Inject]
        public LantavoFilterChainManager(ILantavoGraphicsCoreCommandManager graphicsCoreCommandManager)
        {
            if (graphicsCoreCommandManager == null)
            {
                throw new ArgumentNullException("graphicsCoreCommandManager");
            }
            _graphicsCoreCommandManager = graphicsCoreCommandManager;
        }
        public void EnqueueAdaptiveBlackWhitePointCalculation(LantavoJobArea jobArea, Action<long[], LantavoJobArea> callback)
        {
            if (jobArea == null)
            {
                LantavoTracer.TraceWarning("No job area for the adaptive black/white point.");
                return;
            }
            var jobPage = jobArea.JobPage;
            _graphicsCoreCommandManager.AddCommandFromParameter(new LantavoGffCommandParameterHistogram(LantavoGffCommandPriority.Normal,
                jobPage.JobFile.FilePath, jobPage.PageIndex, jobArea, histogram => callback(histogram, jobArea)));
        }
        /// <summary>
        /// Sets the black point to the lowest and the white point to the highest grey level that
        /// cut off at most 0.5 % of the pixels each, when the setting asks for it.
        /// </summary>
        public static void ApplyAdaptiveBlackWhitePoint(long[] histogram, LantavoQualitySetting qualitySetting, LantavoColorMode colorMode)
        {
            if (!qualitySetting.NeedAdaptiveCalculation(colorMode))
            {
                return;
            }
            long total = 0;
            foreach (var count in histogram)
            {
                total += count;
            }
            var clipped = total * _clippedShare;
            var blackPoint = 0;
            var belowAndAt = histogram[blackPoint];
            while (belowAndAt <= clipped && blackPoint < histogram.Length - 1)
            {
                belowAndAt += histogram[++blackPoint];
            }
            var whitePoint = histogram.Length - 1;
            var aboveAndAt = histogram[whitePoint];
            while (aboveAndAt <= clipped && whitePoint > 0)
            {
                aboveAndAt += histogram[--whitePoint];
            }
            qualitySetting.BlackPoint = blackPoint;
            qualitySetting.WhitePoint = whitePoint;
        }
    }
}
