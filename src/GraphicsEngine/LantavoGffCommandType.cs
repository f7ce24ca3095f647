/*
 * Names the command kinds that the parameter classes report through CommandType.
 */
namespace De.Lantavo.GraphicsEngine
{
    public enum LantavoGffCommandType
    {
        SizeDetection,
        PreviewCreation,
        SingleFilePreviewCreation,
        HistogramCalculation
    }
}
