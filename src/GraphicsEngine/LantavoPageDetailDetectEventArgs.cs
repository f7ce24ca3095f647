/*
 * Carries one detected page, its index among the file's page details and an object tag to a size
 * detection command's PageFinishedHandler.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Model;
    using System;
    public class LantavoPageDetailDetectEventArgs : EventArgs
    {
        public LantavoPageDetailDetectEventArgs(LantavoPageDetail pageDetail, int indexWithinPageDetails, object tag)
        {
            PageDetail = pageDetail;
            IndexWithinPageDetails = indexWithinPageDetails;
            Tag = tag;
        }
        public LantavoPageDetail PageDetail { get; }
        public int IndexWithinPageDetails { get; }
        public object Tag { get; }
    }
}
