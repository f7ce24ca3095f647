/*
 * Holds what a single-page preview needs: the source file and its type and data format, the page,
 * the area of interest, the pixel size of the output image, the output path and a resolution.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Model;
    /// <summary>
    /// A preview of one page, written to <see cref="OutputFile"/> at the given pixel size.
    /// </summary>
    public class LantavoGffCommandParameterPreview : LantavoGffCommandParameter
    {
        public LantavoGffCommandParameterPreview(LantavoGffCommandPriority priority, string inputFile, LantavoFileType fileType, LantavoImageDataFormat imageDataFormat,
            int pageIndex, LantavoMillimeterRectangle areaOfInterest, object tag, long width, long height, string outputFile, LantavoResolution resolution)
            : base(priority, inputFile, tag)
        {
            FileType = fileType;
            ImageDataFormat = imageDataFormat;
            PageIndex = pageIndex;
            AreaOfInterest = areaOfInterest;
            Width = width;
            Height = height;
            OutputFile = outputFile;
            Resolution = resolution;
        }
        /// <summary>
        /// SingleFilePreviewCreation sets this command apart from the tiled preview, whose type is
        /// PreviewCreation.
        /// </summary>
        public override LantavoGffCommandType CommandType
        {
            get { return LantavoGffCommandType.SingleFilePreviewCreation; }
        }
        public LantavoFileType FileType { get; }
        public LantavoImageDataFormat ImageDataFormat { get; }
        public int PageIndex { get; }
        public LantavoMillimeterRectangle AreaOfInterest { get; }
        public long Width { get; }
        public long Height { get; }
        public string OutputFile { get; }
        public LantavoResolution Resolution { get; }
    }
}
