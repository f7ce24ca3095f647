/*
 * Carries the version string read from the file list's XML file entry.
 */
namespace De.Lantavo.Common
{
    public class LantavoXmlFile
    {
        public string Version { get; set; }
    }
}
