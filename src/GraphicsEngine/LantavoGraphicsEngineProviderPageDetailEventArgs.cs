/*
 * Carries one detected page from the provider's PageDetailAvailable event. It also holds the
 * page's index among the file's page details and the interaction id and optional custom id of the
 * request.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.Model;
    using System;
    public class LantavoGraphicsEngineProviderPageDetailEventArgs : EventArgs
    {
        public LantavoGraphicsEngineProviderPageDetailEventArgs(LantavoPageDetail pageDetail, int indexWithinPageDetails, Guid interactionId, Guid? customId)
        {
            PageDetail = pageDetail;
            IndexWithinPageDetails = indexWithinPageDetails;
            InteractionId = interactionId;
            CustomId = customId;
        }
        public LantavoPageDetail PageDetail { get; }
        public int IndexWithinPageDetails { get; }
        public Guid InteractionId { get; }
        public Guid? CustomId { get; }
    }
}
