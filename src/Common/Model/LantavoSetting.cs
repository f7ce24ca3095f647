/*
 * Client setting that carries the file format setting.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoSetting
    {
        public LantavoFileFormatSetting FileFormatSetting { get; set; }
    }
}
