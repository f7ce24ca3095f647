namespace De.Lantavo.Common
{
    public class LantavoHeader
    {
        /// <summary>
        /// Nothing here sets XmlFile; it stays null until assigned.
        /// </summary>
        public LantavoXmlFile XmlFile { get; set; }
    }
}
