/*
 * Carries a file's detail and an object tag to the file-level handlers of a size detection
 * command.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Model;
    using System;
    public class LantavoFileDetailDetectEventArgs : EventArgs
    {
        public LantavoFileDetailDetectEventArgs(LantavoFileDetail fileDetail, object tag)
        {
            FileDetail = fileDetail;
            Tag = tag;
        }
        public LantavoFileDetail FileDetail { get; }
        public object Tag { get; }
    }
}
