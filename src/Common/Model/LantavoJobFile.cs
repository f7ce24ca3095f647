/*
 * Job file with its pages; JobPages is get-only, so pages are added without replacing the list.
 */
namespace De.Lantavo.Common.Model
{
    using System.Collections.Generic;
    public class LantavoJobFile
    {
        public string FilePath { get; set; }
        public List<LantavoJobPage> JobPages { get; } = new List<LantavoJobPage>();
        public LantavoQualitySetting ScanSetting { get; set; }
    }
}
