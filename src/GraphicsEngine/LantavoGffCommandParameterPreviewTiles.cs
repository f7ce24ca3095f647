/*
 * Holds what a tiled preview of one page needs: the source format, the area of interest, the pixel
 * size, the tiles, the source and target resolutions, and the filter, ICC and per-format settings
 * handed to the engine. CreateGffString builds the filter text from a filter container, a size
 * ratio, a resolution, an alignment and a raster ICC part, looking up a stamp preset through the
 * given provider. Its parts are joined by semicolons into one string.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Components;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine.Fca.Data;
    using System.Collections.Generic;
    using System.Globalization;
    /// <summary>
    /// A preview of an area of one page, made of tiles.
    /// </summary>
    public class LantavoGffCommandParameterPreviewTiles : LantavoGffCommandParameter
    {
        /// <summary>
        /// Every argument is stored as given, with no check; Tiles keeps a reference to the
        /// caller's sequence itself.
        /// </summary>
        public LantavoGffCommandParameterPreviewTiles(LantavoGffCommandPriority priority, string inputFile, LantavoFileType fileType, LantavoColorManagementColorSpace watermarkColorSpace,
            LantavoImageDataFormat imageDataFormat, int pageIndex, LantavoMillimeterRectangle areaOfInterest, object tag, long width, long height,
            IEnumerable<LantavoGffPreviewTile> tiles, LantavoResolution resolution, string outputFile, LantavoResolution targetResolution, string filterParameter,
            string iccParameter, LantavoHpglSetting hpglSetting, LantavoPsSetting psSetting, LantavoFileFormatSetting fileFormatSetting, LantavoColorMode colorMode,
            LantavoScanPassCache scanPassCache)
            : base(priority, inputFile, tag)
        {
            FileType = fileType;
            WatermarkColorSpace = watermarkColorSpace;
            ImageDataFormat = imageDataFormat;
            PageIndex = pageIndex;
            AreaOfInterest = areaOfInterest;
            Width = width;
            Height = height;
            Tiles = tiles;
            Resolution = resolution;
            OutputFile = outputFile;
            TargetResolution = targetResolution;
            FilterParameter = filterParameter;
            IccParameter = iccParameter;
            HpglSetting = hpglSetting;
            PsSetting = psSetting;
            FileFormatSetting = fileFormatSetting;
            ColorMode = colorMode;
            ScanPassCache = scanPassCache;
        }
        public override LantavoGffCommandType CommandType
        {
            get { return LantavoGffCommandType.PreviewCreation; }
        }
        public LantavoFileType FileType { get; }
        public LantavoColorManagementColorSpace WatermarkColorSpace { get; }
        public LantavoImageDataFormat ImageDataFormat { get; }
        public int PageIndex { get; }
        public LantavoMillimeterRectangle AreaOfInterest { get; }
        public long Width { get; }
        public long Height { get; }
        public IEnumerable<LantavoGffPreviewTile> Tiles { get; }
        public LantavoResolution Resolution { get; }
        public string OutputFile { get; }
        public LantavoResolution TargetResolution { get; }
        public string FilterParameter { get; }
        public string IccParameter { get; }
        public LantavoHpglSetting HpglSetting { get; }
        public LantavoPsSetting PsSetting { get; }
        public LantavoFileFormatSetting FileFormatSetting { get; }
        public LantavoColorMode ColorMode { get; }
        public LantavoScanPassCache ScanPassCache { get; }

        /// <summary>
        /// Builds the filter string: scaling, resolution and alignment, then the stamp with its
        /// preset when a stamp is set, then the raster ICC part when there is one.
        /// </summary>
        public static string CreateGffString(LantavoTilePreviewFilterContainer filterContainer, double originalSizeToTargetSizeRatio, ILantavoStampPresetProvider stampPresetProvider,
            LantavoResolution resolution, LantavoRelativeSize alignmentRatio, string rasterIccSetting)
        {
            // This first part is always present. The invariant culture keeps decimal points as
            // dots, so a ratio of 0.5 is written 0.5 even where the current culture writes 0,5.
            // Example: ratio 0.5, resolution 300 by 300 and alignment 0 by 1 give
            // "scale=0.5;resolution=300x300;alignment=0,1".
            var parts = new List<string>
            {
                string.Format(CultureInfo.InvariantCulture, "scale={0};resolution={1}x{2};alignment={3},{4}", originalSizeToTargetSizeRatio,
                    resolution.Horizontal, resolution.Vertical, alignmentRatio.Width, alignmentRatio.Height)
            };
            // filterContainer must not be null, but its StampSetting may be: a null stamp, or one
            // with neither text nor an image path, adds no stamp part and no preset.
            var stampSetting = filterContainer.StampSetting;
            if (stampSetting != null && (!string.IsNullOrEmpty(stampSetting.TextContent) || !string.IsNullOrEmpty(stampSetting.ImagePath)))
            {
                // Text and image may both be set; then both parts are added, text first.
                if (!string.IsNullOrEmpty(stampSetting.TextContent))
                {
                    parts.Add("stamptext=" + stampSetting.TextContent);
                }
                if (!string.IsNullOrEmpty(stampSetting.ImagePath))
                {
                    parts.Add("stampimage=" + stampSetting.ImagePath);
                }
                // The preset is only looked up for a stamp that is used, so stampPresetProvider is
                // not touched when no stamp applies; a null or empty preset adds nothing.
                var preset = stampPresetProvider.GetStampPreset(stampSetting.StampPresetName);
                if (!string.IsNullOrEmpty(preset))
                {
                    parts.Add(preset);
                }
            }
            // A null or empty ICC setting adds nothing; any other is appended as it stands.
            if (!string.IsNullOrEmpty(rasterIccSetting))
            {
                parts.Add(rasterIccSetting);
            }
            // Example: ratio 1, resolution 72 by 72, alignment 0 by 0, stamp text "Draft", no
            // image, preset or ICC give "scale=1;resolution=72x72;alignment=0,0;stamptext=Draft".
            return string.Join(";", parts);
        }
    }
}
