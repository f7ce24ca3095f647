/*
 * Stamp content as text, an image path or the name of a preset.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoStampSetting
    {
        public string TextContent { get; set; }
        public string ImagePath { get; set; }
        public string StampPresetName { get; set; }
    }
}
