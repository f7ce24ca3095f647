/*
 * A preview tile is one pixel rectangle of a page; the example asks for the left half.
 */
namespace De.Lantavo.GraphicsEngine.Fca.Data
{
    using De.Lantavo.Common.Model;
    public class LantavoGffPreviewTile
    {
        public LantavoGffPreviewTile(LantavoPixelRectangle rectangle)
        {
            Rectangle = rectangle;
        }
        public LantavoPixelRectangle Rectangle { get; }
    }
}
