/*
 * Shared by all page kinds: a millimetre size and a scan pass cache.
 */
namespace De.Lantavo.Common.Model
{
    public abstract class LantavoPageDetail
    {
        public LantavoMillimeterSize Size { get; set; }
        public LantavoScanPassCache ScanPassCache { get; set; }
    }
}
