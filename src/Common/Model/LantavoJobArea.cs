/*
 * Links an area to its job page and the print quality applied to it.
 */
namespace De.Lantavo.Common.Model
{
    public class LantavoJobArea
    {
        public LantavoJobPage JobPage { get; set; }
        public LantavoPrintQualitySetting PrintQualitySetting { get; set; }
    }
}
