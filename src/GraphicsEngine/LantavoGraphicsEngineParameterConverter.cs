/*
 * Both methods return an empty string when no ICC setting is given, and otherwise ask the colour
 * profile provider for the profile's path. They ask for the rich-paper variant only when the
 * destination is rich paper and that paper is in the rich-paper settings. The raster form names
 * the profile and the target colour space. The PostScript form also names a source input and a
 * source colour space.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Components;
    using De.Lantavo.Common.Model;
    /// <summary>
    /// Turns a print quality's colour profile into the engine's ICC parameter.
    /// </summary>
    public static class LantavoGraphicsEngineParameterConverter
    {
        public static string GetIccParameterForRaster(LantavoColorManagementColorSpace colorSpace, string iccSetting, bool isDestinationRichPaper,
            bool isPaperAvailableInRichPaperSettings, ILantavoColorProfileProvider colorProfileProvider)
        {
            if (string.IsNullOrEmpty(iccSetting))
            {
                return string.Empty;
            }
            var profilePath = colorProfileProvider.GetColorProfilePath(iccSetting, isDestinationRichPaper && isPaperAvailableInRichPaperSettings);
            // The colour space is written as its enum name, for example "icc=path;colorspace="
            // followed by that name.
            return string.Format("icc={0};colorspace={1}", profilePath, colorSpace);
        }
        public static string GetIccParameterForPostscript(LantavoColorManagementColorSpace colorSpace, string iccSetting, bool isDestinationRichPaper,
            bool isPaperAvailableInRichPaperSettings, string sourceInput, LantavoColorManagementColorSpace sourceColorSpace, ILantavoColorProfileProvider colorProfileProvider)
        {
            if (string.IsNullOrEmpty(iccSetting))
            {
                return string.Empty;
            }
            var profilePath = colorProfileProvider.GetColorProfilePath(iccSetting, isDestinationRichPaper && isPaperAvailableInRichPaperSettings);
            // sourceInput is written as it is given, without going through the profile provider.
            return string.Format("sourceicc={0};sourcecolorspace={1};destinationicc={2};colorspace={3}", sourceInput, sourceColorSpace, profilePath, colorSpace);
        }
    }
}
