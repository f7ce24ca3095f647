/*
 * Mutable set of optional settings for a tile preview; unset properties stay null, and ColorMode
 * defaults to BlackWhite, the enum's first value, so callers set it as the example does with
 * Grayscale.
 */
namespace De.Lantavo.GraphicsEngine.Fca.Data
{
    using De.Lantavo.Common.Model;
    /// <summary>
    /// The settings a tile preview is filtered with.
    /// </summary>
    public class LantavoTilePreviewFilterContainer
    {
        public LantavoQualitySetting ScanQualitySetting { get; set; }
        public LantavoPrintQualitySetting PrintQualitySetting { get; set; }
        public LantavoJobFile JobFile { get; set; }
        public LantavoColorMode ColorMode { get; set; }
        public LantavoStampSetting StampSetting { get; set; }
        public LantavoHpglSetting HpglSetting { get; set; }
        public LantavoPsSetting PsSetting { get; set; }
    }
}
