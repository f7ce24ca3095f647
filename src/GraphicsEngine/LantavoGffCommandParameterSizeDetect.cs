/*
 * Holds a size detection request: the IsExtended and DetectColor choices and three handlers for
 * the file, each page and the end. The handlers travel with the parameter rather than through the
 * command manager's events, so each request gets its own callbacks. They receive
 * LantavoFileDetailDetectEventArgs and LantavoPageDetailDetectEventArgs, both of which have a Tag.
 */
namespace De.Lantavo.GraphicsEngine
{
    using System;
    /// <summary>
    /// Detects the file's pages; the handlers report the file, each page and the end.
    /// </summary>
    public class LantavoGffCommandParameterSizeDetect : LantavoGffCommandParameter
    {
        public LantavoGffCommandParameterSizeDetect(LantavoGffCommandPriority priority, string inputFile, bool isExtended, bool detectColor, object tag,
            EventHandler<LantavoFileDetailDetectEventArgs> fileInitHandler, EventHandler<LantavoFileDetailDetectEventArgs> fileFinishedHandler,
            EventHandler<LantavoPageDetailDetectEventArgs> pageFinishedHandler)
            : base(priority, inputFile, tag)
        {
            IsExtended = isExtended;
            DetectColor = detectColor;
            FileInitHandler = fileInitHandler;
            FileFinishedHandler = fileFinishedHandler;
            PageFinishedHandler = pageFinishedHandler;
        }
        public override LantavoGffCommandType CommandType
        {
            get { return LantavoGffCommandType.SizeDetection; }
        }
        public bool IsExtended { get; }
        public bool DetectColor { get; }
        public EventHandler<LantavoFileDetailDetectEventArgs> FileInitHandler { get; }
        public EventHandler<LantavoFileDetailDetectEventArgs> FileFinishedHandler { get; }
        public EventHandler<LantavoPageDetailDetectEventArgs> PageFinishedHandler { get; }
    }
}
