/*
 * Carries a file's detail from the provider's file detail events, with the interaction id and the
 * optional custom id that CalculateFileDetails takes, so a listener can match it to its request.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Model;
    using System;
    public class LantavoGraphicsEngineProviderFileDetailEventArgs : EventArgs
    {
        public LantavoGraphicsEngineProviderFileDetailEventArgs(LantavoFileDetail fileDetail, Guid interactionId, Guid? customId)
        {
            FileDetail = fileDetail;
            InteractionId = interactionId;
            CustomId = customId;
        }
        public LantavoFileDetail FileDetail { get; }
        public Guid InteractionId { get; }
        public Guid? CustomId { get; }
    }
}
