namespace De.Lantavo.Common
{
    /// <summary>
    /// The schema of GraphicsEngineFiles.xml.
    /// </summary>
    public class LantavoFileList
    {
        public LantavoHeader LantavoHeader { get; set; }
    }
}
